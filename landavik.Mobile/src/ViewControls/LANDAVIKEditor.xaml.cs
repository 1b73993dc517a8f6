/*
 * Wraps an Editor under a caption. Label shows or hides the caption through its changed callback.
 * Text is a two-way property that the inner editor binds to, so typing flows from cEditor into
 * Text and on to the page's binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Multi-line text field with a caption above it.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LANDAVIKEditor : ContentView
	{
		public static readonly BindableProperty LabelProperty = BindableProperty.Create(
			propertyName: "Label",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKEditor),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: LabelPropertyChanged
		);

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		/// <summary>
		/// Two-way by default, so a plain binding from a page receives what the user types.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: "Text",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKEditor),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.TwoWay
		);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public LANDAVIKEditor()
		{
			InitializeComponent();

			// Points the inner editor at this control, so the path Text below resolves to this
			// control's property instead of the page's view model.
			cEditor.BindingContext = this;
			cEditor.SetBinding(Editor.TextProperty, "Text", BindingMode.TwoWay);
		}

		static private void LabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKEditor theEditor = (LANDAVIKEditor)bindable;

			string text = newValue as string ?? string.Empty;
			theEditor.cLabel.Text = text;
			// A null label becomes empty, and a blank one such as " " hides the caption so it
			// takes no room.
			theEditor.cLabel.IsVisible = !string.IsNullOrWhiteSpace(text);
		}
	}
}
