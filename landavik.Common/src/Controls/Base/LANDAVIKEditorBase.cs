/*
 * Subclasses the Xamarin.Forms Editor and adds nothing, so it behaves exactly as the base control.
 */
using Xamarin.Forms;

namespace landavik.Common.Controls.Base
{
    public class LANDAVIKEditorBase : Editor
    {
        public LANDAVIKEditorBase() : base()
        {
        }
    }
}
