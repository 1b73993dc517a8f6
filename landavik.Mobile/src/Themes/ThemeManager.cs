/*
 * Keeps the application's color resources in line with a chosen theme. _currentTheme holds the
 * stored choice, where Unspecified means follow the OS, and _internalTheme holds the theme
 * actually applied. Init reads the stored choice, applies it and subscribes to OS theme changes,
 * which are followed only while the choice is Unspecified and the app is not in the background.
 * SetTheme copies a theme dictionary into the application resources and broadcasts the change.
 * SetColorsTheme separately overwrites a dictionary's colors from a semicolon-separated parameter.
 */
using landavik.Common;
using landavik.Common.Resources;
using System;
using Xamarin.Forms;

namespace landavik.Mobile.Themes
{
    public static class ThemeManager
    {

        static OSAppTheme _currentTheme { get; set; }
        static OSAppTheme _internalTheme { get; set; }

        public static void Init()
        {
            _currentTheme = (OSAppTheme)AFContainer.ParamManager.GetParamInt(evsaNor.Repository.Repositories.ParamRepository.eParam.DesiredTheme);
            // Starting from Light means that ChangeTheme skips SetTheme when the stored choice
            // resolves to Light, so the existing resources are kept.
            _internalTheme = OSAppTheme.Light;

            // Passing true keeps SetTheme from touching the status bar during startup.
            ChangeTheme(_currentTheme, true);

            Application.Current.RequestedThemeChanged += App_RequestedThemeChanged;

        }

        public static OSAppTheme GetCurrentTheme()
        {
            // Returns the theme last applied rather than the stored choice in _currentTheme.
            return _internalTheme;
        }

        public static Color GetColor(string sColor)
        {
            Color col = Color.Default;
            // A fresh theme dictionary is built on each call, and a key missing from it gives
            // Color.Default.
            var dictionary = CurrResourceTheme(_internalTheme);

            if (dictionary.ContainsKey(sColor))
            {
                col = (Color)dictionary[sColor];
            }

            return col;
        }

        public static void SetColorsTheme(evsaNor.Repository.Repositories.ParamRepository.eParam param, ResourceDictionary dictionary)
        {
            var colors = AFContainer.ParamManager.GetParamString(param);
            if (!String.IsNullOrEmpty(colors))
            {
                // Entries map in order to the keys below. With fewer than 11 entries nothing
                // changes, with 11 to 13 entries only the first eleven keys are set, and 15 or
                // more entries also set MenuText, while any entries beyond that are ignored.
                var arrColors = colors.Split(';');

                if (arrColors.Length >= 11)
                {
                    dictionary["Primary"] = Xamarin.Forms.Color.FromHex(arrColors[0]);
                    dictionary["PageBackground"] = Xamarin.Forms.Color.FromHex(arrColors[1]);
                    dictionary["NavigationPrimary"] = Xamarin.Forms.Color.FromHex(arrColors[2]);
                    dictionary["Menu"] = Xamarin.Forms.Color.FromHex(arrColors[3]);
                    dictionary["Accent"] = Xamarin.Forms.Color.FromHex(arrColors[4]);
                    dictionary["LightText"] = Xamarin.Forms.Color.FromHex(arrColors[5]);
                    dictionary["TextColor"] = Xamarin.Forms.Color.FromHex(arrColors[6]);
                    dictionary["ReadOnly"] = Xamarin.Forms.Color.FromHex(arrColors[7]);
                    dictionary["Trans1"] = Xamarin.Forms.Color.FromHex(arrColors[8]);
                    dictionary["Trans2"] = Xamarin.Forms.Color.FromHex(arrColors[9]);
                    dictionary["TransBackground"] = Xamarin.Forms.Color.FromHex(arrColors[10]);
                    if (arrColors.Length >= 14) //new parameters
                    {
                        dictionary["BorderPrimary"] = Xamarin.Forms.Color.FromHex(arrColors[11]);
                        dictionary["ControlBackground"] = Xamarin.Forms.Color.FromHex(arrColors[12]);
                        dictionary["TransBorder"] = Xamarin.Forms.Color.FromHex(arrColors[13]);
                    }
                    if (arrColors.Length >= 15)//new parameters
                    {
                        dictionary["MenuText"] = Xamarin.Forms.Color.FromHex(arrColors[14]);
                    }
                }
            }
        }

        static void App_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            // An OS change that arrives while the app is in the background is ignored here, and
            // CheckTheme can apply it later.
            if (_currentTheme == OSAppTheme.Unspecified && !App.AppIsInBackground)
                ChangeTheme(e.RequestedTheme);
        }

        public static void CheckTheme()
        {
            if(_currentTheme == OSAppTheme.Unspecified)
            {
                // Passing Unspecified makes ChangeTheme read the current OS theme again.
                ChangeTheme(OSAppTheme.Unspecified);
            }
        }

        public static void ChangeTheme(OSAppTheme theme, bool bInit = false)
        {

            OSAppTheme parsedTheme = theme;

            // For example, a stored Unspecified with the OS in Dark mode applies Dark.
            if (parsedTheme == OSAppTheme.Unspecified)
                parsedTheme = Application.Current.RequestedTheme;

            // The resources are rewritten only when the resolved theme differs from the one
            // already applied.
            if (parsedTheme != _internalTheme)
            {
                SetTheme(parsedTheme, bInit);
                _internalTheme = parsedTheme;
            }

            // The choice is stored unresolved, so Unspecified stays Unspecified and later OS
            // changes are still followed.
            if (theme != _currentTheme)
                _currentTheme = theme;

        }

        static ResourceDictionary CurrResourceTheme(OSAppTheme theme)
        {
            // Any theme other than Light, including Unspecified, gets the dark dictionary.
            if (theme == OSAppTheme.Light)
                return new LightTheme();
            return new DarkTheme();
        }

        public static void SetTheme(OSAppTheme theme, bool bInit = false)
        {
            var resourceDictionary = CurrResourceTheme(theme);

            foreach (var key in resourceDictionary.Keys)
                Application.Current.Resources[key] = resourceDictionary[key];

            if (!bInit)
            {
                // After startup, the status bar follows the NavigationPrimary color of the chosen
                // theme dictionary.
                AFContainer.DeviceService.ChangeStatusBarTheme(theme, (Color)resourceDictionary["NavigationPrimary"]);
            }

            // Sent on every SetTheme call, including the call during Init, with the applied theme
            // as the argument.
            MessagingCenter.Send(Application.Current, LANDAVIKCommonMessages.msgThemeChanged, theme);
        }
    }
}
