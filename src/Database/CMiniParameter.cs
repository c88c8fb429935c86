/*
 * Flat view of one parameter; Application holds a short name such as Web, not a guid.
 */
namespace SELDAREX_Database
{
    public class CMiniParameter
    {
        public string Application { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
