/*
 * Forwards three bindable settings of the list pages' bottom bar to its inner controls. Each
 * property's static changed callback casts the bindable back to this control and copies the new
 * value into cAdd or cSwitch. The callbacks run only when a value differs from the one held
 * before, so until a page sets a value other than the default, the inner control keeps what the
 * XAML gives it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Bottom bar of the list pages: the "active only" switch bound to the list's ShowActive and
	/// the add button bound to its AddEntityCommand (both from the page's binding context).
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddAndActivePartial : ContentView
	{
		public static readonly BindableProperty TextAddProperty = BindableProperty.Create(
			propertyName: "TextAdd",
			returnType: typeof(string),
			declaringType: typeof(AddAndActivePartial),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: TextAddPropertyChanged
		);

		public string TextAdd
		{
			get { return (string)GetValue(TextAddProperty); }
			set { SetValue(TextAddProperty, value); }
		}

		public static readonly BindableProperty TextSwitchProperty = BindableProperty.Create(
			propertyName: "TextSwitch",
			returnType: typeof(string),
			declaringType: typeof(AddAndActivePartial),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: TextSwitchPropertyChanged
		);

		public string TextSwitch
		{
			get { return (string)GetValue(TextSwitchProperty); }
			set { SetValue(TextSwitchProperty, value); }
		}

		/// <summary>
		/// Defaults to true, so setting it to true first runs no callback. Only a change to false
		/// hides the switch, and setting it back to true shows it again.
		/// </summary>
		public static readonly BindableProperty IsVisibleSwitchProperty = BindableProperty.Create(
			propertyName: "IsVisibleSwitch",
			returnType: typeof(bool),
			declaringType: typeof(AddAndActivePartial),
			defaultValue: true,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: IsVisibleSwitchPropertyChanged
		);

		public bool IsVisibleSwitch
		{
			get { return (bool)GetValue(IsVisibleSwitchProperty); }
			set { SetValue(IsVisibleSwitchProperty, value); }
		}

		public AddAndActivePartial()
		{
			InitializeComponent();
		}

		static private void TextAddPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AddAndActivePartial thePartial = (AddAndActivePartial)bindable;
			// A null TextAdd clears the button caption.
			thePartial.cAdd.Text = newValue as string;
		}

		static private void TextSwitchPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AddAndActivePartial thePartial = (AddAndActivePartial)bindable;
			thePartial.cSwitch.SetValue(LANDAVIKSwitch.TextProperty, newValue as string);
		}

		static private void IsVisibleSwitchPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AddAndActivePartial thePartial = (AddAndActivePartial)bindable;
			// The property is typed bool, so the pattern only guards the cast. False hides the
			// switch and takes it out of the bar's layout.
			thePartial.cSwitch.IsVisible = newValue is bool b && b;
		}
	}
}
