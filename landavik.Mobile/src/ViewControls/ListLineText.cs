using Xamarin.Forms;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// One line of a bulleted list (UpdateSlideView): a bullet and the text, indented by tabCount.
	/// An empty line gives an empty row.
	/// </summary>
	public class ListLineText : StackLayout
	{
		public ListLineText(string text, int tabCount)
		{
			Orientation = StackOrientation.Horizontal;
			Spacing = 8;
			Margin = new Thickness(15 * (tabCount - 1), 0, 0, 0);

			bool empty = string.IsNullOrWhiteSpace(text);
			Children.Add(new Label
			{
				Text = empty ? string.Empty : (tabCount > 1 ? "-" : "\u2022"),
				TextColor = Color.White,
				FontSize = 17,
				VerticalOptions = LayoutOptions.Start
			});
			Children.Add(new Label
			{
				Text = text ?? string.Empty,
				TextColor = Color.White,
				FontSize = 17,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});
		}
	}
}
