/*
 * Platform contract for starting password reset, password change and portal application flows.
 */
namespace landavik.Common.Services
{
    public interface IWebService
    {
        void RunResetPassword();
        void RunChangePasswordPortalForm();
        void RunPortalApp();
    }
}
