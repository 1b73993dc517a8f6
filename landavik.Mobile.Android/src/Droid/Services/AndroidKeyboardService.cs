/*
 * Android keyboard service whose dismiss call does nothing.
 */
namespace landavik.Mobile.Droid.Services
{
    public class AndroidKeyboardService : Mobile.Services.IKeyboardService
    {
        public void DismissKeyboard()
        {
            return;
        }
    }
}
