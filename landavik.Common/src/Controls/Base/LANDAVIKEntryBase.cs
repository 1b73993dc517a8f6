/*
 * Extends the Xamarin.Forms Entry with a single bindable string property, ResourceName, which
 * defaults to an empty string and binds one way unless a binding says otherwise. The CLR property
 * reads and writes through ResourceNameProperty, so bindings, styles and direct assignment share
 * one stored value.
 */
using Xamarin.Forms;

namespace landavik.Common.Controls.Base
{
    public class LANDAVIKEntryBase : Entry
    {
        public static readonly BindableProperty ResourceNameProperty =
            BindableProperty.Create(nameof(ResourceName), typeof(string), typeof(LANDAVIKEntryBase), string.Empty, BindingMode.OneWay);

        public string ResourceName
        {
            get => (string)GetValue(ResourceNameProperty);
            set => SetValue(ResourceNameProperty, value);
        }

        public LANDAVIKEntryBase() : base()
        {
        }
    }
}
