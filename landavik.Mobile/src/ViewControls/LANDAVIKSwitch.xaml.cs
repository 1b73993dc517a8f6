/*
 * A XAML-backed view that pairs a switch with an optional label, a second text element, a frame
 * and a layout. Each bindable property has a property-changed callback that copies the new value
 * into the matching child control. The toggled state instead reaches the inner switch through a
 * binding set up in the constructor. The colour properties take resource key names rather than
 * colour values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LANDAVIKSwitch : ContentView
	{
		public static readonly BindableProperty LabelProperty = BindableProperty.Create(
			propertyName: "Label",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: LabelPropertyChanged
		);
		public string Label
		{
			get { return (string)this.GetValue(LabelProperty); }
			set { this.SetValue(LabelProperty, value); }
		}
		/// <summary>
		/// The -1.0 default is never pushed to the label, because the callback runs only when the
		/// value changes, so the label keeps its XAML font size until a size is set.
		/// </summary>
		public static readonly BindableProperty LabelFontSizeProperty = BindableProperty.Create(
			propertyName: "LabelFontSize",
			returnType: typeof(double),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: -1.0,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: LabelFontSizePropertyChanged
		);
		public double LabelFontSize
		{
			get { return (double)this.GetValue(LabelFontSizeProperty); }
			set { this.SetValue(LabelFontSizeProperty, value); }
		}
		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: "Text",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: TextPropertyChanged
		);
		public string Text
		{
			get { return (string)this.GetValue(TextProperty); }
			set { this.SetValue(TextProperty, value); }
		}
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
			propertyName: "FontSize",
			returnType: typeof(double),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: -1.0,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: FontSizePropertyChanged
		);
		public double FontSize
		{
			get { return (double)this.GetValue(FontSizeProperty); }
			set { this.SetValue(FontSizeProperty, value); }
		}
		/// <summary>
		/// There is no callback here: the inner switch follows this property through the
		/// constructor's binding, and the two-way default lets a page binding receive toggles the
		/// user makes.
		/// </summary>
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
			propertyName: "IsToggled",
			returnType: typeof(bool),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: false,
			defaultBindingMode: BindingMode.TwoWay
		);
		public bool IsToggled
		{
			get
			{
				return (bool)this.GetValue(IsToggledProperty);
			}
			set
			{
				this.SetValue(IsToggledProperty, value);
			}
		}
		public LANDAVIKSwitch()
		{
			this.InitializeComponent();
			// The label starts hidden because the empty default never fires LabelPropertyChanged,
			// and that callback is the only place it is shown.
			cLabel.IsVisible = false;

			// Pointing the switch's context at this view makes the "IsToggled" path resolve
			// against this control rather than the inherited page context, and BindingMode.Default
			// takes the switch property's own default mode.
			cSwitch.BindingContext = this;
			cSwitch.SetBinding(Switch.IsToggledProperty, "IsToggled", BindingMode.Default, null, null);
		}

		public static readonly BindableProperty BorderColorResProperty = BindableProperty.Create(
			propertyName: "BorderColorRes",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: BorderColorResPropertyChanged
		);
		public string BorderColorRes
		{
			get { return (string)this.GetValue(BorderColorResProperty); }
			set { this.SetValue(BorderColorResProperty, value); }
		}

		public static readonly BindableProperty BackgroundColorResProperty = BindableProperty.Create(
			propertyName: "BackgroundColorRes",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKSwitch),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: BackgroundColorResPropertyChanged
		);
		public string BackgroundColorRes
		{
			get { return (string)this.GetValue(BackgroundColorResProperty); }
			set { this.SetValue(BackgroundColorResProperty, value); }
		}

		static private void LabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKSwitch theLANDAVIKSwitch = (LANDAVIKSwitch)bindable;

			string text = string.Empty;
			// Any value that is not a string, null included, becomes empty text. For example, "
			// " or null both leave the label hidden, while "Wi-Fi" shows it.
			if (newValue is string)
			{
				text = (string)newValue;
			}
			theLANDAVIKSwitch.cLabel.Text = text;
			theLANDAVIKSwitch.cLabel.IsVisible = !string.IsNullOrWhiteSpace(text);
		}

		static private void LabelFontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKSwitch theLANDAVIKSwitch = (LANDAVIKSwitch)bindable;

			// A value that is not a double is ignored and leaves the previous size in place.
			if (newValue is double)
			{
				double fontSize = (double)newValue;
				theLANDAVIKSwitch.cLabel.FontSize = fontSize;
			}
		}

		static private void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKSwitch theLANDAVIKSwitch = (LANDAVIKSwitch)bindable;

			// The null-conditional call turns a null value into null text instead of throwing.
			theLANDAVIKSwitch.cText.Text = newValue?.ToString();
		}

		static private void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKSwitch theLANDAVIKSwitch = (LANDAVIKSwitch)bindable;

			if (newValue is double)
			{
				double fontSize = (double)newValue;
				theLANDAVIKSwitch.cText.FontSize = fontSize;
			}
		}

		static private void BorderColorResPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKSwitch theLANDAVIKSwitch = bindable as LANDAVIKSwitch;
			if (theLANDAVIKSwitch != null)
			{
				string res = newValue as string;
				// A null or empty key is skipped, so clearing this property keeps the last border
				// colour rather than resetting it. The key itself is passed on to the frame's
				// property.
				if (res != null && res != string.Empty)
					theLANDAVIKSwitch.cFrame.LANDAVIKBorderColor = res;
			}
		}

		static private void BackgroundColorResPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKSwitch theLANDAVIKSwitch = bindable as LANDAVIKSwitch;
			if (theLANDAVIKSwitch != null)
			{
				string res = newValue as string;
				// SetDynamicResource links the background to the key rather than copying a colour,
				// so replacing that resource later also changes the background. An empty key is
				// skipped, which keeps the earlier link.
				if (res != null && res != string.Empty)
					theLANDAVIKSwitch.cLayout.SetDynamicResource(StackLayout.BackgroundColorProperty, res);
			}
		}
	}
}
