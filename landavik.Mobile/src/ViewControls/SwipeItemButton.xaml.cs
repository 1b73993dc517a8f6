using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Swipe action of a list row. Clicked gets TappedEventArgs whose Parameter is the row item
	/// (the binding context), which is what the pages' handlers read.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwipeItemButton : SwipeItemView
	{
		public event EventHandler<TappedEventArgs> Clicked;

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: "Text",
			returnType: typeof(string),
			declaringType: typeof(SwipeItemButton),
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
		/// Resource key of the button colour, e.g. "Primary" or "Error".
		/// </summary>
		public static readonly BindableProperty ButtonColorResProperty = BindableProperty.Create(
			propertyName: "ButtonColorRes",
			returnType: typeof(string),
			declaringType: typeof(SwipeItemButton),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: ButtonColorResPropertyChanged
		);

		public string ButtonColorRes
		{
			get { return (string)GetValue(ButtonColorResProperty); }
			set { SetValue(ButtonColorResProperty, value); }
		}

		public SwipeItemButton()
		{
			InitializeComponent();
			// The platform raises Invoked when the swipe item is tapped.
			Invoked += (s, e) => RaiseClicked();
		}

		private void RaiseClicked()
		{
			Clicked?.Invoke(this, new TappedEventArgs(BindingContext));
		}

		static private void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SwipeItemButton theButton = (SwipeItemButton)bindable;
			theButton.cText.Text = newValue?.ToString();
		}

		static private void ButtonColorResPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SwipeItemButton theButton = (SwipeItemButton)bindable;
			string res = newValue as string;
			// An empty key keeps the Primary colour set in the XAML.
			if (!string.IsNullOrEmpty(res))
				theButton.cFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, res);
		}
	}
}
