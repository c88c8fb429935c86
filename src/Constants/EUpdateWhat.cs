/*
 * Kinds of change that CUpdateController.Updated reports; only Parameter exists.
 */
namespace SELDAREX_Constants
{
    public enum EUpdateWhat
    {
        Parameter
    }
}
