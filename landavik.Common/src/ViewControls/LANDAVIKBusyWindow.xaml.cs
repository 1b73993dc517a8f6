/*
 * A busy overlay view whose bindable Text property is pushed into its cLabel whenever the bound
 * value changes.
 */
using System;
using landavik.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Common.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LANDAVIKBusyWindow : ContentView
    {
        /// <summary>
        /// The default is an empty string, so the change callback only runs once a different value
        /// is set.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(String), typeof(LANDAVIKBusyWindow), String.Empty, BindingMode.Default, null, TextPropertyChanged);

        public String Text
        {
            get => (String)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (LANDAVIKBusyWindow)bindable;

            // Null or empty values are skipped, so clearing Text leaves the label showing its
            // previous message.
            if (newValue is string text && !String.IsNullOrEmpty(text))
            {
                view.cLabel.Text = text;
            }
        }

        public LANDAVIKBusyWindow()
        {
            InitializeComponent();
        }
    }
}
