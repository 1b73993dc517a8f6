/*
 * Subclasses the Xamarin.Forms TimePicker and adds nothing, so it behaves exactly as the base
 * control.
 */
using Xamarin.Forms;

namespace landavik.Common.Controls.Base
{
    public class LANDAVIKTimePickerBase : TimePicker
    {
        public LANDAVIKTimePickerBase() : base()
        {
        }
    }
}
