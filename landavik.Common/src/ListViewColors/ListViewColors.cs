using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using landavik.Common.Resources;
using Xamarin.Forms;

namespace ListViewColors
{
	/// <summary>
	/// Contains the name, friendly name and color <para />
	/// for a named color.
	/// </summary>
	public partial class NamedColor
	{
		public string Name { set; get; }

		public string FriendlyName { set; get; }

		public string RgbDisplay { set; get; }

		public int GetArgb()
		{
			// The cast from the Xamarin.Forms Color to System.Drawing.Color depends on a
			// conversion declared in the other part of this partial class.
			return ((System.Drawing.Color)Color).ToArgb();
		}
	}

	/// <summary>
	/// Contains a generic list of NamedColor items <para />
	/// correspondent to all the named colors of the Color <para />
	/// class in the Xamarin.Forms namespace.
	/// </summary>
	public class NamedColorList : List<NamedColor>
	{
		public static NamedColorList List = new NamedColorList();

		/// <summary>
		/// Adds named color items to the generic list <para />
		/// for each named color of the Color class in <para />
		/// the Xamarin.Forms namespace.
		/// </summary>
		public void Init()
		{
			// This checks the shared static List and not this instance, so calling Init on any
			// NamedColorList is a no-op once the shared list has been filled.
			if (List.Any()) return;  //Already initialized

			// The list is built separately and assigned to List only at the end, so readers never
			// see a half-filled shared list.
			var list = new NamedColorList();

			// Create a StringBuilder for the friendly names.
			var stringBuilder = new StringBuilder();

			// Loop through the public static fields of the Color structure.
			foreach (var fieldInfo in typeof(Color).GetRuntimeFields())
			{
				// Only public static fields of type Color are taken, which means each named colour
				// such as Color.AliceBlue.
				if (fieldInfo.IsPublic && fieldInfo.IsStatic && fieldInfo.FieldType == typeof(Color))
				{
					// Get the name out of the Name property.
					var name = fieldInfo.Name;

					// Display it in the Friendly Name (with spaces)
					stringBuilder.Clear();
					int index = 0;

					foreach (var ch in name)
					{
						// A space goes before every capital letter except the first, so
						// "AliceBlue" becomes "Alice Blue".
						if (index != 0 && char.IsUpper(ch))
							stringBuilder.Append(' ');

						stringBuilder.Append(ch);
						index++;
					}

					// Get the Color structure, by evaluating the field.
					var color = (Color)fieldInfo.GetValue(null);

					var namedColor = new NamedColor
					{
						Name = name,
						FriendlyName = stringBuilder.ToString(),
						Color = color,
						RgbDisplay = $"{(int)(255 * color.R):X2}-{(int)(255 * color.G):X2}-{(int)(255 * color.B):X2}"
					};

					list.Add(namedColor);
				}
			}

			list.TrimExcess();
			List = list;
		}

		public static string GetNameByColor(Color color)
		{
			if (!List.Any()) List.Init();

			// Color equality compares the component values, so the first named colour with those
			// values wins.
			var item = List.FirstOrDefault(x => x.Color == color);

			// When no named colour matches, the same dash-separated hex form as RgbDisplay is
			// returned.
			if (item == null) return $"{(int) (255*color.R):X2}-{(int) (255*color.G):X2}-{(int) (255*color.B):X2}";

			return item.FriendlyName;
		}

		public static string GetNameByColor(int nColor)
		{
			// The int is reinterpreted as an unsigned ARGB value, so a negative int keeps its bit
			// pattern.
			return NamedColorList.GetNameByColor(Xamarin.Forms.Color.FromUint((uint)nColor));
		}

		public static Color GetByName(string name)
		{
			// The name is upper-cased and its dashes removed, so RgbDisplay strings such as
			// "FF-7F-00" become plain hex.
			name = name.ToUpper().Replace("-", "");

			var color = Color.Default;

			//Search for color name
			if (!List.Any()) List.Init();
			// This compares against the friendly name, which keeps its spaces, so a multi-word
			// name only matches when it is given with spaces.
			var item = List.FirstOrDefault(x => x.FriendlyName.ToUpper() == name);
			if (item != null) color = item.Color;

			//Search for color hex
			if (color == Color.Default)
			{
				// Hex parsing is only tried for strings of six or more characters that hold only
				// digits and the letters A-F.
				if (name.Length >= 6 && name.All(x => char.IsDigit(x) || x=='A' || x=='B' || x=='C' || x=='D' || x=='E' || x=='F'))
				{
					color = Color.FromHex(name);
				}
			}

			// Color.Default is returned when neither a name nor a hex value matches.
			return color;
		}
	}
}
