/*
 * Platform contract for dismissing the on-screen keyboard.
 */
namespace landavik.Mobile.Services
{
    public interface IKeyboardService
    {
        void DismissKeyboard();
    }
}
