/*
 * Subclasses the Xamarin.Forms DatePicker and adds nothing, so it behaves exactly as the base
 * control.
 */
using Xamarin.Forms;

namespace landavik.Common.Controls.Base
{
    public class LANDAVIKDatePickerBase : DatePicker
    {
        public LANDAVIKDatePickerBase() : base()
        {
        }
    }
}
