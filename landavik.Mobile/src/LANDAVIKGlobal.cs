/*
 * Resolves the app's stored language setting to a culture and applies it. Lang2CultureInfo maps a
 * language key to a CultureInfo. SetCurrentLanguage uses that result to update the app culture and
 * resources, and switches the database dictionary language when it differs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using evsaNor.Sync;

using landavik.Common;
using landavik.Common.Managers.DataManagers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile
{
    public static class LANDAVIKGlobal
    {
        public static string GetApplicationVersion()
        {
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(typeof(LANDAVIKGlobal).GetTypeInfo().Assembly.FullName);
            return assemblyName.Version.ToString();
        }

        /// <summary>
        /// Keys are the stored language codes and values the localized display names. A new
        /// dictionary is built on each call.
        /// </summary>
        public static Dictionary<string, string> GetApplicationLanguages()
        {
            return new Dictionary<string, string>
            {
                {"DEVICE", GlobalResource.Lang_Device},
                {"en", GlobalResource.Lang_EN},
                {"pl", GlobalResource.Lang_PL},
            };
        }

        public static CultureInfo Lang2CultureInfo(string lang)
        {
            // Any key outside the dictionary, including null or blank, falls back to en-US; for
            // example, "fr" gives en-US.
            if (string.IsNullOrWhiteSpace(lang) || (!GetApplicationLanguages().ContainsKey(lang)))
                lang = "en-US";
            CultureInfo newCultureInfo;
            if (lang == "DEVICE")
            {
                string langDevice = LANDAVIKCommon.SystemCulture.TwoLetterISOLanguageName.ToLower();
                if (langDevice == "de")
                    langDevice = "de-DE";

                if (langDevice == "zh")
                    langDevice = "zh-CN";

                // The device culture is kept only when its code is a key: pl-PL yields "pl" and
                // keeps the device culture, while fr-FR falls back to en-US.
                if (GetApplicationLanguages().ContainsKey(langDevice))
                    newCultureInfo = LANDAVIKCommon.SystemCulture;
                else
                    newCultureInfo = new CultureInfo("en-US");
            }
            else
            {
                newCultureInfo = new CultureInfo(lang);
            }

            return newCultureInfo;
        }

        public static void SetCurrentLanguage(string lang, bool bOnlyDictionary)
        {
            var newCI = Lang2CultureInfo(lang);

            // With bOnlyDictionary set, the app language, culture and resources stay unchanged and
            // only the dictionary check below runs. AppLanguage keeps the raw key, such as
            // "DEVICE".
            if (!bOnlyDictionary)
            {
                LANDAVIKCommon.AppLanguage = lang;
                LANDAVIKCommon.AppCurrentCulture = newCI;

                AppResources.Culture = newCI;
            }
            IDataBaseManager dbManager = AFContainer.DataBaseManager;
            var currDictLang = dbManager.GetCurrDictionaryLang();
            var newLang = newCI.TwoLetterISOLanguageName.ToLower();

            // The dictionary is switched only when its two-letter code differs from the resolved
            // culture's, and both the old and new codes are passed.
            if (currDictLang != newLang)
                dbManager.ChangeDictionaryLanguage(currDictLang, newLang);
        }

    }
}
