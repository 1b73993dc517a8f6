/*
 * Edits the fifteen colors of the light or dark theme and stores them as one parameter string.
 * InitializeViewModel picks the theme, InitializeData loads that theme's dictionary through
 * ReadColors, and the user then changes a color in one of two ways: typing a name into a
 * ...ColorName setter, or running ChangeColorCommand followed by SetColor with the picked entry.
 * Each color has four linked members (the color, its list name, an Indicator mirror and an Err
 * key), kept in step by SetColorProperty and SetNameProperty. Save validates the names, writes the
 * hex list through the parameter manager and reapplies the theme if it is the active one.
 * RestoreCommand reloads the theme's colors and saves them.
 */
using System;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Themes;
using evsaNor.Repository.Repositories.ParamRepository;
using Xamarin.Forms;
using ListViewColors;

namespace landavik.Mobile.ViewModels
{
    public partial class ColorsViewModel
        : BaseViewModel
    {
        #region Methods

        /// <summary>
        /// Every color starts at Color.Default. The name and Err fields start with the strings
        /// "Primary" and "BorderPrimary" until ReadColors, through the color setters, rewrites each
        /// name and sets each Err to "Primary".
        /// </summary>
        public ColorsViewModel()
            : base()
        {
            // Empty means no slot is waiting for a pick, so a SetColor call now changes nothing.
            _selectingColor = string.Empty;
            _primaryColor = Color.Default;
            _primaryColorName = "Primary";
            _primaryColorErr = "BorderPrimary";

            _pageBackgroundColor = Color.Default;
            _pageBackgroundColorName = "Primary";
            _pageBackgroundColorErr = "BorderPrimary";

            _navigationPrimaryColor = Color.Default;
            _navigationPrimaryColorName = "Primary";
            _navigationPrimaryColorErr = "BorderPrimary";

            _borderPrimaryColor = Color.Default;
            _borderPrimaryColorName = "Primary";
            _borderPrimaryColorErr = "BorderPrimary";

            _menuColor = Color.Default;
            _menuColorName = "Primary";
            _menuColorErr = "BorderPrimary";

            _menuTextColor = Color.Default;
            _menuTextColorName = "Primary";
            _menuTextColorErr = "BorderPrimary";

            _accentColor = Color.Default;
            _accentColorName = "Primary";
            _accentColorErr = "BorderPrimary";

            _lightTextColor = Color.Default;
            _lightTextColorName = "Primary";
            _lightTextColorErr = "BorderPrimary";

            _textColor = Color.Default;
            _textColorName = "Primary";
            _textColorErr = "BorderPrimary";

            _readOnlyColor = Color.Default;
            _readOnlyColorName = "Primary";
            _readOnlyColorErr = "BorderPrimary";

            _controlBackgroundColor = Color.Default;
            _controlBackgroundColorName = "Primary";
            _controlBackgroundColorErr = "BorderPrimary";

            _trans1Color = Color.Default;
            _trans1ColorName = "Primary";
            _trans1ColorErr = "BorderPrimary";

            _trans2Color = Color.Default;
            _trans2ColorName = "Primary";
            _trans2ColorErr = "BorderPrimary";

            _transBackgroundColor = Color.Default;
            _transBackgroundColorName = "Primary";
            _transBackgroundColorErr = "BorderPrimary";

            _transBorderColor = Color.Default;
            _transBorderColorName = "Primary";
            _transBorderColorErr = "BorderPrimary";

            // Taken once from the container; Save uses it both to write the color list and to read
            // which theme is active.
            _paramManager = AFContainer.ParamManager;
        }

        /// <summary>
        /// InitializeData relies on _theme set here. If it ran first, _theme would still hold its
        /// default value, which is not Dark, so the light theme would load.
        /// </summary>
        public override void InitializeViewModel(InitParamBundle parameters)
        {
            base.InitializeViewModel(parameters);

            // Only the exact string "COLORSDARK" selects the dark theme; any other value returned
            // for "Theme" falls to the light theme and its title.
            if (parameters.GetString("Theme") == "COLORSDARK")
            {
                _theme = OSAppTheme.Dark;
                Title = AppResources.ThemeDark;
            }
            else
            {
                _theme = OSAppTheme.Light;
                Title = AppResources.ThemeLight;
            }
        }

        /// <summary>
        /// Builds a new theme dictionary and reads its values into the editor. Any _theme other
        /// than Dark, including Unspecified, reads LightTheme.
        /// </summary>
        protected override void InitializeData(InitParamBundle parameters = null)
        {
            base.InitializeData(parameters);

            if (_theme == OSAppTheme.Dark)
                ReadColors(new DarkTheme());
            else
                ReadColors(new LightTheme());
        }

        /// <summary>
        /// Each assignment goes through the color setter, so the name, Err ("Primary") and
        /// Indicator of every color are refreshed too. The indexer throws KeyNotFoundException if
        /// the dictionary lacks one of the fifteen keys, and the cast throws if a value is not a
        /// Color. In either case the colors before that key stay updated and the rest keep their
        /// old values.
        /// </summary>
        private void ReadColors(ResourceDictionary res)
        {
            PrimaryColor = (Color)res["Primary"];
            PageBackgroundColor = (Color)res["PageBackground"];
            NavigationPrimaryColor = (Color)res["NavigationPrimary"];
            BorderPrimaryColor = (Color)res["BorderPrimary"];
            MenuColor = (Color)res["Menu"];
            MenuTextColor = (Color)res["MenuText"];
            AccentColor = (Color)res["Accent"];
            LightTextColor = (Color)res["LightText"];
            TextColor = (Color)res["TextColor"];
            ReadOnlyColor = (Color)res["ReadOnly"];
            ControlBackgroundColor = (Color)res["ControlBackground"];
            Trans1Color = (Color)res["Trans1"];
            Trans2Color = (Color)res["Trans2"];
            TransBackgroundColor = (Color)res["TransBackground"];
            TransBorderColor = (Color)res["TransBorder"];
        }

        /// <summary>
        /// Applies a color chosen in the picker to the slot whose key ChangeColorCommand stored in
        /// _selectingColor. The keys are the same resource keys ReadColors uses; for example,
        /// "Menu" sends color.Color to MenuColor. An empty or unmatched key falls through the
        /// switch and nothing changes.
        /// </summary>
        public void SetColor(ListViewColors.NamedColor color)
        {
            switch (_selectingColor)
            {
                case "Primary":
                    PrimaryColor = color.Color;
                    break;

                case "PageBackground":
                    PageBackgroundColor = color.Color;
                    break;

                case "NavigationPrimary":
                    NavigationPrimaryColor = color.Color;
                    break;

                case "BorderPrimary":
                    BorderPrimaryColor = color.Color;
                    break;

                case "Menu":
                    MenuColor = color.Color;
                    break;

                case "MenuText":
                    MenuTextColor = color.Color;
                    break;

                case "Accent":
                    AccentColor = color.Color;
                    break;

                case "LightText":
                    LightTextColor = color.Color;
                    break;

                case "TextColor":
                    TextColor = color.Color;
                    break;

                case "ReadOnly":
                    ReadOnlyColor = color.Color;
                    break;

                case "ControlBackground":
                    ControlBackgroundColor = color.Color;
                    break;

                case "Trans1":
                    Trans1Color = color.Color;
                    break;

                case "Trans2":
                    Trans2Color = color.Color;
                    break;

                case "TransBackground":
                    TransBackgroundColor = color.Color;
                    break;

                case "TransBorder":
                    TransBorderColor = color.Color;
                    break;
            }

            // Clearing the key means a second pick without a new ChangeColorCommand is ignored.
            _selectingColor = string.Empty;
        }

        /// <summary>
        /// Returns false if any check fails. A true result only reports that validation passed,
        /// because the write itself is handed to Device.BeginInvokeOnMainThread rather than done
        /// inline.
        /// </summary>
        public bool Save()
        {
            // The checks form a chain: once one name fails, the later ones are skipped, so only
            // the first invalid color gets the "Error" key and a popup. For example, if Menu's
            // name is invalid, Primary through BorderPrimary pass, Menu fails, and MenuText
            // onwards are not checked.
            bool valid = ValidateColor(_primaryColorName, AppResources.ColorPrimary, ref _primaryColorErr, "PrimaryColor");
            if (valid)
                valid = ValidateColor(_pageBackgroundColorName, AppResources.ColorPageBackground, ref _pageBackgroundColorErr, "PageBackgroundColor");

            if (valid)
                valid = ValidateColor(_navigationPrimaryColorName, AppResources.ColorNavigationPrimary, ref _navigationPrimaryColorErr, "NavigationPrimaryColor");

            if (valid)
                valid = ValidateColor(_borderPrimaryColorName, AppResources.ColorBorderPrimary, ref _borderPrimaryColorErr, "BorderPrimaryColor");

            if (valid)
                valid = ValidateColor(_menuColorName, AppResources.ColorMenu, ref _menuColorErr, "MenuColor");

            if (valid)
                valid = ValidateColor(_menuTextColorName, AppResources.ColorMenuText, ref _menuTextColorErr, "MenuTextColor");

            if (valid)
                valid = ValidateColor(_accentColorName, AppResources.ColorAccent, ref _accentColorErr, "AccentColor");

            if (valid)
                valid = ValidateColor(_lightTextColorName, AppResources.ColorLightText, ref _lightTextColorErr, "LightTextColor");

            if (valid)
                valid = ValidateColor(_textColorName, AppResources.ColorTextColor, ref _textColorErr, "TextColor");

            if (valid)
                valid = ValidateColor(_readOnlyColorName, AppResources.ColorReadOnly, ref _readOnlyColorErr, "ReadOnlyColor");

            if (valid)
                valid = ValidateColor(_controlBackgroundColorName, AppResources.ColorControlBackground, ref _controlBackgroundColorErr, "ControlBackgroundColor");

            if (valid)
                valid = ValidateColor(_trans1ColorName, AppResources.ColorTrans1, ref _trans1ColorErr, "Trans1Color");

            if (valid)
                valid = ValidateColor(_trans2ColorName, AppResources.ColorTrans2, ref _trans2ColorErr, "Trans2Color");

            if (valid)
                valid = ValidateColor(_transBackgroundColorName, AppResources.ColorTransBackground, ref _transBackgroundColorErr, "TransBackgroundColor");

            if (valid)
                valid = ValidateColor(_transBorderColorName, AppResources.ColorTransBorder, ref _transBorderColorErr, "TransBorderColor");

            // This check runs whatever the name checks found, so the user can see two popups: one
            // for an invalid name and this one. It compares the colors themselves, not their
            // names, so any two equal values collide.
            if (_primaryColor == _pageBackgroundColor)
            {
                PrimaryColorErr = "Error";
                PageBackgroundColorErr = "Error";
                AFContainer.PopupService.ShowInformation(AppResources.Error, AppResources.ERR_InvalidColorBackground, "");
                valid = false;
            }

            // A false result skips the write entirely, so the stored parameters are left
            // untouched.
            if (valid)
            {
                try
                {
                    // The finally block clears IsBusy even if queuing the action throws.
                    IsBusy = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        string sColors;

                        // Builds Color.ToHex values ("#AARRGGBB") joined by ";", giving 15 entries
                        // and 14 separators; opaque white then black would start
                        // "#FFFFFFFF;#FF000000". The order differs from ReadColors: BorderPrimary,
                        // ControlBackground, TransBorder and MenuText come last. Position is each
                        // entry's only label, so reordering these lines changes which color each
                        // stored value belongs to.
                        sColors = PrimaryColor.ToHex();
                        sColors += ";" + PageBackgroundColor.ToHex();
                        sColors += ";" + NavigationPrimaryColor.ToHex();
                        sColors += ";" + MenuColor.ToHex();
                        sColors += ";" + AccentColor.ToHex();
                        sColors += ";" + LightTextColor.ToHex();
                        sColors += ";" + TextColor.ToHex();
                        sColors += ";" + ReadOnlyColor.ToHex();
                        sColors += ";" + Trans1Color.ToHex();
                        sColors += ";" + Trans2Color.ToHex();
                        sColors += ";" + TransBackgroundColor.ToHex();
                        sColors += ";" + BorderPrimaryColor.ToHex();
                        sColors += ";" + ControlBackgroundColor.ToHex();
                        sColors += ";" + TransBorderColor.ToHex();
                        sColors += ";" + MenuTextColor.ToHex();

                        // Light writes ColorsLight; any other theme value writes ColorsDark.
                        _paramManager.SetParamString(_theme == OSAppTheme.Light ? eParam.ColorsLight : eParam.ColorsDark, sColors);
                        // The stored Theme parameter is an int cast to OSAppTheme. The theme is
                        // reapplied only when it is the one being edited, so saving the inactive
                        // theme's colors changes nothing on screen.
                        OSAppTheme nTheme = (OSAppTheme)_paramManager.GetParamInt(eParam.Theme);
                        if (nTheme == _theme)
                            ThemeManager.SetTheme(nTheme, false);
                    });
                }
                finally
                {
                    IsBusy = false;
                }
            }

            // Combines the chained name checks with the Primary/PageBackground comparison.
            return valid;
        }

        /// <summary>
        /// Returns true when NamedColorList maps the name to anything other than Color.Default.
        /// Otherwise it writes "Error" into the given Err field through the ref, raises a change
        /// notice for colorErrName + "Err" (for example "MenuColorErr"), and shows a popup with
        /// label formatted into ERR_InvalidColor.
        /// </summary>
        private bool ValidateColor(string colorName, string label, ref string colorErr, string colorErrName)
        {
            if (ListViewColors.NamedColorList.GetByName(colorName) == Color.Default)
            {
                SetProperty(ref colorErr, "Error", colorErrName + "Err");
                AFContainer.PopupService.ShowInformation(AppResources.Error, string.Format(AppResources.ERR_InvalidColor, label), "");
                return false;
            }
            else
                return true;
        }
        #endregion Methods
        #region Properties
        /// <summary>
        /// Set in InitializeViewModel. It decides which theme dictionary is read, which parameter
        /// Save writes and which defaults RestoreCommand reloads.
        /// </summary>
        private OSAppTheme _theme;
        private readonly IParamManager _paramManager;
        /// <summary>
        /// Resource key of the color slot waiting for a pick; set by ChangeColorCommand and cleared
        /// by SetColor.
        /// </summary>
        private string _selectingColor;
        /// <summary>
        /// Each ...ColorName field holds the text shown for a color. Each ...ColorErr field holds
        /// "Primary" or "Error" once a setter or Save has touched it, marking that entry valid or
        /// invalid.
        /// </summary>
        private string _primaryColorName;
        private string _primaryColorErr;
        private string _pageBackgroundColorName;
        private string _pageBackgroundColorErr;
        private string _navigationPrimaryColorName;
        private string _navigationPrimaryColorErr;
        private string _borderPrimaryColorName;
        private string _borderPrimaryColorErr;
        private string _menuColorName;
        private string _menuColorErr;
        private string _menuTextColorName;
        private string _menuTextColorErr;
        private string _accentColorName;
        private string _accentColorErr;
        private string _lightTextColorName;
        private string _lightTextColorErr;
        private string _textColorName;
        private string _textColorErr;
        private string _readOnlyColorName;
        private string _readOnlyColorErr;
        private string _controlBackgroundColorName;
        private string _controlBackgroundColorErr;
        private string _trans1ColorName;
        private string _trans1ColorErr;
        private string _trans2ColorName;
        private string _trans2ColorErr;
        private string _transBackgroundColorName;
        private string _transBackgroundColorErr;
        private string _transBorderColorName;
        private string _transBorderColorErr;
        /// <summary>
        /// Bound flag for showing the color picker; ChangeColorCommand turns it on.
        /// </summary>
        private bool _selectColorVisible;

        #region Primary
        /// <summary>
        /// Assigning a color also rewrites its name and resets its Err key (see SetColorProperty).
        /// The same four-member pattern repeats for every color below.
        /// </summary>
        public Color PrimaryColor
        {
            get => _primaryColor;
            set => SetColorProperty(ref _primaryColor, ref _primaryColorName, ref _primaryColorErr, value, "PrimaryColor");
        }

        /// <summary>
        /// Typed text is kept as entered, but the color changes only when NamedColorList resolves
        /// it (see SetNameProperty).
        /// </summary>
        public string PrimaryColorName
        {
            get => _primaryColorName;
            set => SetNameProperty(ref _primaryColor, ref _primaryColorName, ref _primaryColorErr, value, "PrimaryColor");
        }

        /// <summary>
        /// Read-only copy of the color. The helpers raise its change notice themselves, so a view
        /// can bind to it separately from PrimaryColor.
        /// </summary>
        public Color PrimaryColorIndicator { get => _primaryColor; }

        /// <summary>
        /// Setting this directly, as Save does, changes only the key and leaves the color and name
        /// alone.
        /// </summary>
        public string PrimaryColorErr
        {
            get => _primaryColorErr;
            set => SetProperty(ref _primaryColorErr, value);
        }
        #endregion

        #region PageBackground
        /// <summary>
        /// Same pattern as Primary. Save compares this color with PrimaryColor and rejects the save
        /// when they are equal.
        /// </summary>
        public Color PageBackgroundColor
        {
            get => _pageBackgroundColor;
            set => SetColorProperty(ref _pageBackgroundColor, ref _pageBackgroundColorName, ref _pageBackgroundColorErr, value, "PageBackgroundColor");
        }

        public string PageBackgroundColorName
        {
            get => _pageBackgroundColorName;
            set => SetNameProperty(ref _pageBackgroundColor, ref _pageBackgroundColorName, ref _pageBackgroundColorErr, value, "PageBackgroundColor");
        }

        public Color PageBackgroundColorIndicator { get => _pageBackgroundColor; }

        public string PageBackgroundColorErr
        {
            get => _pageBackgroundColorErr;
            set => SetProperty(ref _pageBackgroundColorErr, value);
        }
        #endregion

        #region NavigationPrimary
        public Color NavigationPrimaryColor
        {
            get => _navigationPrimaryColor;
            set => SetColorProperty(ref _navigationPrimaryColor, ref _navigationPrimaryColorName, ref _navigationPrimaryColorErr, value, "NavigationPrimaryColor");
        }

        public string NavigationPrimaryColorName
        {
            get => _navigationPrimaryColorName;
            set => SetNameProperty(ref _navigationPrimaryColor, ref _navigationPrimaryColorName, ref _navigationPrimaryColorErr, value, "NavigationPrimaryColor");
        }

        public Color NavigationPrimaryColorIndicator { get => _navigationPrimaryColor; }

        public string NavigationPrimaryColorErr
        {
            get => _navigationPrimaryColorErr;
            set => SetProperty(ref _navigationPrimaryColorErr, value);
        }
        #endregion

        #region BorderPrimary
        public Color BorderPrimaryColor
        {
            get => _borderPrimaryColor;
            set => SetColorProperty(ref _borderPrimaryColor, ref _borderPrimaryColorName, ref _borderPrimaryColorErr, value, "BorderPrimaryColor");
        }

        public string BorderPrimaryColorName
        {
            get => _borderPrimaryColorName;
            set => SetNameProperty(ref _borderPrimaryColor, ref _borderPrimaryColorName, ref _borderPrimaryColorErr, value, "BorderPrimaryColor");
        }

        public Color BorderPrimaryColorIndicator { get => _borderPrimaryColor; }

        public string BorderPrimaryColorErr
        {
            get => _borderPrimaryColorErr;
            set => SetProperty(ref _borderPrimaryColorErr, value);
        }
        #endregion

        #region Menu
        public Color MenuColor
        {
            get => _menuColor;
            set => SetColorProperty(ref _menuColor, ref _menuColorName, ref _menuColorErr, value, "MenuColor");
        }

        public string MenuColorName
        {
            get => _menuColorName;
            set => SetNameProperty(ref _menuColor, ref _menuColorName, ref _menuColorErr, value, "MenuColor");
        }

        public Color MenuColorIndicator { get => _menuColor; }

        public string MenuColorErr
        {
            get => _menuColorErr;
            set => SetProperty(ref _menuColorErr, value);
        }
        #endregion

        #region MenuText
        public Color MenuTextColor
        {
            get => _menuTextColor;
            set => SetColorProperty(ref _menuTextColor, ref _menuTextColorName, ref _menuTextColorErr, value, "MenuTextColor");
        }

        public string MenuTextColorName
        {
            get => _menuTextColorName;
            set => SetNameProperty(ref _menuTextColor, ref _menuTextColorName, ref _menuTextColorErr, value, "MenuTextColor");
        }

        public Color MenuTextColorIndicator { get => _menuTextColor; }

        public string MenuTextColorErr
        {
            get => _menuTextColorErr;
            set => SetProperty(ref _menuTextColorErr, value);
        }
        #endregion

        #region Accent
        public Color AccentColor
        {
            get => _accentColor;
            set => SetColorProperty(ref _accentColor, ref _accentColorName, ref _accentColorErr, value, "AccentColor");
        }

        public string AccentColorName
        {
            get => _accentColorName;
            set => SetNameProperty(ref _accentColor, ref _accentColorName, ref _accentColorErr, value, "AccentColor");
        }

        public Color AccentColorIndicator { get => _accentColor; }

        public string AccentColorErr
        {
            get => _accentColorErr;
            set => SetProperty(ref _accentColorErr, value);
        }
        #endregion

        #region LightText
        public Color LightTextColor
        {
            get => _lightTextColor;
            set => SetColorProperty(ref _lightTextColor, ref _lightTextColorName, ref _lightTextColorErr, value, "LightTextColor");
        }

        public string LightTextColorName
        {
            get => _lightTextColorName;
            set => SetNameProperty(ref _lightTextColor, ref _lightTextColorName, ref _lightTextColorErr, value, "LightTextColor");
        }

        public Color LightTextColorIndicator { get => _lightTextColor; }

        public string LightTextColorErr
        {
            get => _lightTextColorErr;
            set => SetProperty(ref _lightTextColorErr, value);
        }
        #endregion

        #region TextColor
        public Color TextColor
        {
            get => _textColor;
            set => SetColorProperty(ref _textColor, ref _textColorName, ref _textColorErr, value, "TextColor");
        }

        public string TextColorName
        {
            get => _textColorName;
            set => SetNameProperty(ref _textColor, ref _textColorName, ref _textColorErr, value, "TextColor");
        }

        public Color TextColorIndicator { get => _textColor; }

        public string TextColorErr
        {
            get => _textColorErr;
            set => SetProperty(ref _textColorErr, value);
        }
        #endregion

        #region ReadOnly
        public Color ReadOnlyColor
        {
            get => _readOnlyColor;
            set => SetColorProperty(ref _readOnlyColor, ref _readOnlyColorName, ref _readOnlyColorErr, value, "ReadOnlyColor");
        }

        public string ReadOnlyColorName
        {
            get => _readOnlyColorName;
            set => SetNameProperty(ref _readOnlyColor, ref _readOnlyColorName, ref _readOnlyColorErr, value, "ReadOnlyColor");
        }

        public Color ReadOnlyColorIndicator { get => _readOnlyColor; }

        public string ReadOnlyColorErr
        {
            get => _readOnlyColorErr;
            set => SetProperty(ref _readOnlyColorErr, value);
        }
        #endregion

        #region ControlBackground
        public Color ControlBackgroundColor
        {
            get => _controlBackgroundColor;
            set => SetColorProperty(ref _controlBackgroundColor, ref _controlBackgroundColorName, ref _controlBackgroundColorErr, value, "ControlBackgroundColor");
        }

        public string ControlBackgroundColorName
        {
            get => _controlBackgroundColorName;
            set => SetNameProperty(ref _controlBackgroundColor, ref _controlBackgroundColorName, ref _controlBackgroundColorErr, value, "ControlBackgroundColor");
        }

        public Color ControlBackgroundColorIndicator { get => _controlBackgroundColor; }

        public string ControlBackgroundColorErr
        {
            get => _controlBackgroundColorErr;
            set => SetProperty(ref _controlBackgroundColorErr, value);
        }
        #endregion

        #region Trans1
        /// <summary>
        /// Same pattern; the Trans slots are read from the "Trans1", "Trans2", "TransBackground"
        /// and "TransBorder" keys.
        /// </summary>
        public Color Trans1Color
        {
            get => _trans1Color;
            set => SetColorProperty(ref _trans1Color, ref _trans1ColorName, ref _trans1ColorErr, value, "Trans1Color");
        }

        public string Trans1ColorName
        {
            get => _trans1ColorName;
            set => SetNameProperty(ref _trans1Color, ref _trans1ColorName, ref _trans1ColorErr, value, "Trans1Color");
        }

        public Color Trans1ColorIndicator { get => _trans1Color; }

        public string Trans1ColorErr
        {
            get => _trans1ColorErr;
            set => SetProperty(ref _trans1ColorErr, value);
        }
        #endregion

        #region Trans2
        public Color Trans2Color
        {
            get => _trans2Color;
            set => SetColorProperty(ref _trans2Color, ref _trans2ColorName, ref _trans2ColorErr, value, "Trans2Color");
        }

        public string Trans2ColorName
        {
            get => _trans2ColorName;
            set => SetNameProperty(ref _trans2Color, ref _trans2ColorName, ref _trans2ColorErr, value, "Trans2Color");
        }

        public Color Trans2ColorIndicator { get => _trans2Color; }

        public string Trans2ColorErr
        {
            get => _trans2ColorErr;
            set => SetProperty(ref _trans2ColorErr, value);
        }
        #endregion

        #region TransBackground
        public Color TransBackgroundColor
        {
            get => _transBackgroundColor;
            set => SetColorProperty(ref _transBackgroundColor, ref _transBackgroundColorName, ref _transBackgroundColorErr, value, "TransBackgroundColor");
        }

        public string TransBackgroundColorName
        {
            get => _transBackgroundColorName;
            set => SetNameProperty(ref _transBackgroundColor, ref _transBackgroundColorName, ref _transBackgroundColorErr, value, "TransBackgroundColor");
        }

        public Color TransBackgroundColorIndicator { get => _transBackgroundColor; }

        public string TransBackgroundColorErr
        {
            get => _transBackgroundColorErr;
            set => SetProperty(ref _transBackgroundColorErr, value);
        }
        #endregion

        #region TransBorder
        public Color TransBorderColor
        {
            get => _transBorderColor;
            set => SetColorProperty(ref _transBorderColor, ref _transBorderColorName, ref _transBorderColorErr, value, "TransBorderColor");
        }

        public string TransBorderColorName
        {
            get => _transBorderColorName;
            set => SetNameProperty(ref _transBorderColor, ref _transBorderColorName, ref _transBorderColorErr, value, "TransBorderColor");
        }

        public Color TransBorderColorIndicator { get => _transBorderColor; }

        public string TransBorderColorErr
        {
            get => _transBorderColorErr;
            set => SetProperty(ref _transBorderColorErr, value);
        }
        #endregion

        /// <summary>
        /// Stores val without comparing it to the old value, then derives the name. Color.Default
        /// becomes AppResources.Empty; any other color gets whatever NamedColorList.GetNameByColor
        /// returns. Err is set to "Primary", which clears an earlier "Error". Notices are raised
        /// for sProperty + "Name" and sProperty + "Indicator"; for sProperty "AccentColor" these
        /// are "AccentColorName" and "AccentColorIndicator".
        /// </summary>
        private void SetColorProperty(ref Color color, ref string colorName, ref string colorErr, Color val, string sProperty)
        {
            color = val;
            colorName = color != Color.Default ? ListViewColors.NamedColorList.GetNameByColor(color) : AppResources.Empty;
            OnPropertyChanged(sProperty + "Name");
            SetProperty(ref colorErr, "Primary", sProperty + "Err");
            OnPropertyChanged(sProperty + "Indicator");
        }

        /// <summary>
        /// Stores the typed text first, so the entry keeps it even when it is not a known name. If
        /// NamedColorList resolves it to something other than Color.Default, the color and
        /// Indicator update and Err becomes "Primary". Otherwise the color keeps its previous value
        /// and Err becomes "Error". While a name is typed letter by letter, each partial text the
        /// list cannot resolve marks the entry "Error" and the color keeps its last resolved value.
        /// </summary>
        private void SetNameProperty(ref Color color, ref string colorName, ref string colorErr, string val, string sProperty)
        {
            SetProperty(ref colorName, val, sProperty + "Name");

            string nColorErr = "Error";
            Color nColor = ListViewColors.NamedColorList.GetByName(val);
            if (nColor != Color.Default)
            {
                color = nColor;
                OnPropertyChanged(sProperty + "Indicator");
                nColorErr = "Primary";
            }
            SetProperty(ref colorErr, nColorErr, sProperty + "Err");
        }

        public bool SelectColorVisible
        {
            get => _selectColorVisible;
            set => SetProperty(ref _selectColorVisible, value);
        }

        /// <summary>
        /// Maps a flag to the same two keys the Err fields hold: true gives "Error" and false gives
        /// "Primary".
        /// </summary>
        public string GetErrorColor(bool bErr)
        {
            return bErr ? "Error" : "Primary";
        }

        /// <summary>
        /// The getter builds a new Command on every read. The command parameter should be one of
        /// the resource keys SetColor switches on, such as "Trans1"; p.ToString() throws if the
        /// parameter is null.
        /// </summary>
        public ICommand ChangeColorCommand => new Command(p =>
        {
            _selectingColor = p.ToString();
            SelectColorVisible = true;
        });

        private ICommand restoreCommand { get; set; }
        /// <summary>
        /// Created on first read and cached in restoreCommand, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand RestoreCommand
        {
            get
            {
                if (restoreCommand == null)
                    restoreCommand = new Command<string>(async arg =>
                    {
                        ResourceDictionary res;
                        // Loads the theme class constructed with true, for the theme being edited
                        // only; any value other than Light gets DarkTheme.
                        if (_theme == OSAppTheme.Light)
                            res = new LightTheme(true);
                        else
                            res = new DarkTheme(true);
                        // ReadColors resets every name and Err through the setters, then Save
                        // validates and stores the colors like a manual edit. The modal page is
                        // popped only when Save returns true, so a failed check leaves the page
                        // open behind its popup.
                        ReadColors(res);
                        if (Save())
                            await NavigationPopModalAsync();
                    });

                return restoreCommand;
            }
        }

        #endregion

    }
}
