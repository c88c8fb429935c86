/*
 * Guid and display label pair returned by CAdminController.GetMiniData for contacts, groups or
 * domains.
 */
namespace SELDAREX_Database
{
    public class CMiniData
    {
        public string Guid { get; set; }
        public string Label { get; set; }
    }
}
