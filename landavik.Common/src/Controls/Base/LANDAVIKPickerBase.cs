/*
 * Subclasses the Xamarin.Forms Picker and adds nothing, so it behaves exactly as the base control.
 */
using Xamarin.Forms;

namespace landavik.Common.Controls.Base
{
    public class LANDAVIKPickerBase : Picker
    {
        public LANDAVIKPickerBase() : base()
        {
        }
    }
}
