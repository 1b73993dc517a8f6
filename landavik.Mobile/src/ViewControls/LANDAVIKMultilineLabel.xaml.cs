/*
 * Shows read-only text under an optional caption. The changed callbacks copy Label and Text into
 * cLabel and cText, and a tap is turned into a call of TapCommand. Text binds one way by default,
 * so nothing the control does flows back to the page.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Read-only multi-line text with a caption above it; a tap runs TapCommand.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LANDAVIKMultilineLabel : ContentView
	{
		public static readonly BindableProperty LabelProperty = BindableProperty.Create(
			propertyName: "Label",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKMultilineLabel),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: LabelPropertyChanged
		);

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: "Text",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKMultilineLabel),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: TextPropertyChanged
		);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Has no callback. The command is read at tap time, so replacing it takes effect on the
		/// next tap.
		/// </summary>
		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
			propertyName: "TapCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(LANDAVIKMultilineLabel),
			defaultValue: null,
			defaultBindingMode: BindingMode.Default
		);

		public ICommand TapCommand
		{
			get { return (ICommand)GetValue(TapCommandProperty); }
			set { SetValue(TapCommandProperty, value); }
		}

		public LANDAVIKMultilineLabel()
		{
			InitializeComponent();
		}

		private void Text_Tapped(object sender, EventArgs e)
		{
			// Runs with a null parameter, and only when a command is set and CanExecute(null)
			// allows it; otherwise the tap does nothing.
			if (TapCommand != null && TapCommand.CanExecute(null))
				TapCommand.Execute(null);
		}

		static private void LabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKMultilineLabel theLabel = (LANDAVIKMultilineLabel)bindable;

			string text = newValue as string ?? string.Empty;
			theLabel.cLabel.Text = text;
			// A blank or null caption hides cLabel; for example, an empty Label leaves only the
			// text.
			theLabel.cLabel.IsVisible = !string.IsNullOrWhiteSpace(text);
		}

		static private void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKMultilineLabel theLabel = (LANDAVIKMultilineLabel)bindable;
			// A null Text clears cText.
			theLabel.cText.Text = newValue as string;
		}
	}
}
