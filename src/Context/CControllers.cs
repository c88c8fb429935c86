/*
 * Holds one instance of each controller; every CContext.Start replaces the whole set, so Update
 * subscriptions belong to the set they were added to.
 */
namespace SELDAREX_Context
{
    using ElvoLix;
    using SELDAREX_Interfaces;

    public class CControllers
    {
        public CAdminController Admin { get; } = new CAdminController();
        public CTokensController Tokens { get; } = new CTokensController();
        public CUpdateController Update { get; } = new CUpdateController();
        public IParametersController Parameters { get; } = new CParametersController();
    }
}
