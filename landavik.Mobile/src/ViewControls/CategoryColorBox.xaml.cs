using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Colour strip at the start of a list row, showing DisplayCategoryColor of the row item.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryColorBox : ContentView
	{
		public CategoryColorBox()
		{
			InitializeComponent();
			// The items give the colour either as System.Drawing.Color (categories, subcategories,
			// tree items) or as a Xamarin.Forms Color (transactions).
			cBox.SetBinding(BoxView.ColorProperty, "DisplayCategoryColor", BindingMode.OneWay, new CategoryColorConverter());
		}

		private class CategoryColorConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is Color color)
					return color;
				if (value is System.Drawing.Color drawingColor)
					return Color.FromRgba(drawingColor.R, drawingColor.G, drawingColor.B, drawingColor.A);
				return Color.Transparent;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
	}
}
