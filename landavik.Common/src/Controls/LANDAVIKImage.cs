/*
 * Shows an icon as a one-character text glyph: ImageName is looked up in the Glyphs table and the
 * result is written into an inner Label, whose text colour follows the resource named by
 * TextColorRes. Each property pushes its value into that label from its change callback, so a
 * default that never changes is applied by the constructor or not at all. A tap on an enabled view
 * first raises Clicked, then runs TapCommand if it accepts CommandParameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// An icon chosen by name, drawn as a glyph in the colour resource named by TextColorRes.
    /// A tap raises Clicked and runs TapCommand with CommandParameter.
    /// </summary>
    public class LANDAVIKImage : ContentView
    {
        /// <summary>
        /// Icon names and their glyphs; an unknown or empty name shows nothing.
        /// </summary>
        public static readonly Dictionary<string, string> Glyphs = new Dictionary<string, string>
        {
            { "Accounts", "\u25A4" }, { "Active", "\u25CF" }, { "NotActive", "\u25CB" },
            { "Cancel", "\u2715" }, { "Categories", "\u25A6" }, { "Subcategories", "\u25A5" },
            { "ChangePass", "\u26BF" }, { "ResetPass", "\u21BA" }, { "Chart", "\u25D4" }, { "Table", "\u25A6" },
            { "Collapse", "\u25BE" }, { "Expand", "\u25B8" }, { "Colors", "\u25D0" }, { "ComboBox", "\u25BE" },
            { "Database", "\u26C1" }, { "FilterMinus", "\u2296" }, { "FilterPlus", "\u2295" },
            { "GrupaKontrahentow", "\u2637" }, { "Kontrahent", "\u263A" }, { "Help", "?" },
            { "List", "\u2630" }, { "Logout", "\u23FB" }, { "Markers", "\u2691" }, { "More", "\u22EF" },
            { "Next", "\u203A" }, { "Prev", "\u2039" }, { "OK", "\u2713" }, { "Plus", "+" },
            { "Portal", "\u2302" }, { "Reports", "\u25D4" }, { "Settings", "\u2699" }, { "Summary", "\u03A3" },
            { "SyncCloud", "\u2601" }, { "SyncComputer", "\u25AD" }, { "Synchronization", "\u27F3" },
            { "Transactions", "\u21C4" }
        };

        /// <summary>
        /// The glyph is looked up only when ImageName changes, so later edits to Glyphs don't reach
        /// icons already showing; keys use the dictionary's default case-sensitive comparison, so
        /// "ok" shows nothing even though "OK" is listed.
        /// </summary>
        public static readonly BindableProperty ImageNameProperty =
            BindableProperty.Create(nameof(ImageName), typeof(string), typeof(LANDAVIKImage), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKImage)b).cGlyph.Text = GetGlyph(n as string));

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(LANDAVIKImage), null);

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(LANDAVIKImage), null);

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The -1.0 default never reaches the label, since the callback fires only on a change; the
        /// glyph keeps the label's own font size until FontSize is set.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(LANDAVIKImage), -1.0,
                propertyChanged: (b, o, n) => ((LANDAVIKImage)b).cGlyph.FontSize = (double)n);

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// The key of a Color resource, e.g. "Primary" or "MenuText".
        /// </summary>
        public static readonly BindableProperty TextColorResProperty =
            BindableProperty.Create(nameof(TextColorRes), typeof(string), typeof(LANDAVIKImage), "Primary",
                propertyChanged: (b, o, n) => ((LANDAVIKImage)b).ApplyTextColor());

        public string TextColorRes
        {
            get => (string)GetValue(TextColorResProperty);
            set => SetValue(TextColorResProperty, value);
        }

        public event EventHandler Clicked;

        private readonly Label cGlyph;

        public LANDAVIKImage()
        {
            cGlyph = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Content = cGlyph;
            // Needed because the change callback doesn't fire for the "Primary" default, which
            // would otherwise leave the glyph without a resource-bound colour.
            ApplyTextColor();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnTapped();
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// The null check comes first because Dictionary.TryGetValue throws on a null key; null and
        /// unknown names both yield an empty string.
        /// </summary>
        private static string GetGlyph(string name)
        {
            string glyph;
            return name != null && Glyphs.TryGetValue(name, out glyph) ? glyph : string.Empty;
        }

        private void ApplyTextColor()
        {
            // A dynamic resource, so the glyph recolours when the resource is replaced at run
            // time; a null or empty key falls back to "Primary".
            cGlyph.SetDynamicResource(Label.TextColorProperty, string.IsNullOrEmpty(TextColorRes) ? "Primary" : TextColorRes);
        }

        private void OnTapped()
        {
            // A disabled view swallows the tap, so neither Clicked nor the command runs. Clicked
            // goes first, so a handler (LANDAVIKTextEdit uses it for its icon) runs before
            // TapCommand.
            if (!IsEnabled)
                return;

            Clicked?.Invoke(this, EventArgs.Empty);
            if (TapCommand != null && TapCommand.CanExecute(CommandParameter))
                TapCommand.Execute(CommandParameter);
        }
    }
}
