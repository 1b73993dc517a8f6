/*
 * Wraps a Picker under a caption and re-exposes its main properties. ItemsSource and SelectedItem
 * are bindable properties of this control, and the inner picker binds to them with the control as
 * its binding context. Label, Title and ItemDisplayBinding are copied or passed straight to cLabel
 * and cPicker. A page therefore binds to this control as it would to a Picker, and a choice made
 * in cPicker reaches the page's SelectedItem binding through two two-way links.
 */
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Drop-down list with a caption above it; the list, the selection and the display binding are
	/// passed on to the inner picker.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LANDAVIKPicker : ContentView
	{
		public static readonly BindableProperty LabelProperty = BindableProperty.Create(
			propertyName: "Label",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKPicker),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: LabelPropertyChanged
		);

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public static readonly BindableProperty TitleProperty = BindableProperty.Create(
			propertyName: "Title",
			returnType: typeof(string),
			declaringType: typeof(LANDAVIKPicker),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: TitlePropertyChanged
		);

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Has no callback; a new list reaches cPicker only through the binding set in the
		/// constructor.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			propertyName: "ItemsSource",
			returnType: typeof(IList),
			declaringType: typeof(LANDAVIKPicker),
			defaultValue: null,
			defaultBindingMode: BindingMode.Default
		);

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Two-way by default, like Picker.SelectedItem.
		/// </summary>
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
			propertyName: "SelectedItem",
			returnType: typeof(object),
			declaringType: typeof(LANDAVIKPicker),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay
		);

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Binding applied to each item to get its displayed text, as Picker.ItemDisplayBinding.
		/// </summary>
		public BindingBase ItemDisplayBinding
		{
			get { return cPicker.ItemDisplayBinding; }
			set { cPicker.ItemDisplayBinding = value; }
		}

		public LANDAVIKPicker()
		{
			InitializeComponent();

			// Without this the paths below would resolve against the page's binding context.
			cPicker.BindingContext = this;
			cPicker.SetBinding(Picker.ItemsSourceProperty, "ItemsSource");
			cPicker.SetBinding(Picker.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
		}

		static private void LabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKPicker thePicker = (LANDAVIKPicker)bindable;

			string text = newValue as string ?? string.Empty;
			thePicker.cLabel.Text = text;
			// A blank or null caption hides cLabel.
			thePicker.cLabel.IsVisible = !string.IsNullOrWhiteSpace(text);
		}

		static private void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LANDAVIKPicker thePicker = (LANDAVIKPicker)bindable;
			// A null Title clears the picker's title.
			thePicker.cPicker.Title = newValue as string;
		}
	}
}
