using Xamarin.Forms;

namespace ListViewColors
{
	/// <summary>
	/// The other part of NamedColor: the colour itself.
	/// </summary>
	public partial class NamedColor
	{
		public Color Color { set; get; }
	}
}
