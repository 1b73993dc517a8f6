using System;
using System.Linq;
using ListViewColors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Colour picker listing the named colours of NamedColorList. The page shows and hides it
	/// through its view model; a pick is passed to ChoisedSelectColor and then the picker closes
	/// through Canceled, which hides it on every page.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectColor : ContentView
	{
		public Action<NamedColor> ChoisedSelectColor;
		public Action Canceled;

		/// <summary>
		/// Shows a first entry that passes null, which the pages read as "no own colour".
		/// </summary>
		public static readonly BindableProperty DefaultVisibleProperty = BindableProperty.Create(
			propertyName: "DefaultVisible",
			returnType: typeof(bool),
			declaringType: typeof(SelectColor),
			defaultValue: false,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: DefaultVisiblePropertyChanged
		);

		public bool DefaultVisible
		{
			get { return (bool)GetValue(DefaultVisibleProperty); }
			set { SetValue(DefaultVisibleProperty, value); }
		}

		public SelectColor()
		{
			InitializeComponent();

			// Init replaces the shared list, so the list is read after it.
			if (!NamedColorList.List.Any())
				NamedColorList.List.Init();
			cList.ItemsSource = NamedColorList.List;
		}

		static private void DefaultVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SelectColor theSelectColor = (SelectColor)bindable;
			theSelectColor.cDefault.IsVisible = newValue is bool b && b;
		}

		private void Color_Tapped(object sender, EventArgs e)
		{
			var color = (e as TappedEventArgs)?.Parameter as NamedColor;
			if (color != null)
				Choose(color);
		}

		private void Default_Tapped(object sender, EventArgs e)
		{
			Choose(null);
		}

		private void Cancel_Clicked(object sender, EventArgs e)
		{
			Canceled?.Invoke();
		}

		private void Choose(NamedColor color)
		{
			ChoisedSelectColor?.Invoke(color);
			Canceled?.Invoke();
		}
	}
}
