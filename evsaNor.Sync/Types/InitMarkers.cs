/*
 * Seed data for default tags: InitData is a JSON array whose objects bind by property name onto
 * InitMarkers, each holding its InitMarkerElem children in Elems. At both levels a display name is
 * chosen from the Name and Name_EN pair through LangText.Pick.
 */
using System.Collections.Generic;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// Seed tag with its elements, read from InitData when a new database gets its default tags.
    /// </summary>
    public class InitMarkers
    {
        public string Name { get; set; }
        public string Name_EN { get; set; }
        /// <summary>
        /// Starts as an empty list, so a tag built in code, or read without an Elems entry, can be
        /// iterated without a null check.
        /// </summary>
        public List<InitMarkerElem> Elems { get; set; } = new List<InitMarkerElem>();

        /// <summary>
        /// Passes lang and useDefault through unchanged, with Name first and Name_EN second;
        /// LangText.Pick decides which of the two comes back, and InitMarkerElem does the same for
        /// its own pair.
        /// </summary>
        public string GetLangName(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, Name, Name_EN);
        }

        /// <summary>
        /// Default tags (JSON list of InitMarkers).
        /// </summary>
        public static string InitData = @"[
  { ""Name"": ""Osoba"", ""Name_EN"": ""Person"", ""Elems"": [
      { ""Name"": ""Ja"", ""Name_EN"": ""Me"" },
      { ""Name"": ""Partner"", ""Name_EN"": ""Partner"" },
      { ""Name"": ""Dzieci"", ""Name_EN"": ""Children"" },
      { ""Name"": ""Cała rodzina"", ""Name_EN"": ""Whole family"" } ] },
  { ""Name"": ""Cel"", ""Name_EN"": ""Purpose"", ""Elems"": [
      { ""Name"": ""Dom"", ""Name_EN"": ""Home"" },
      { ""Name"": ""Praca"", ""Name_EN"": ""Work"" },
      { ""Name"": ""Wakacje"", ""Name_EN"": ""Holidays"" },
      { ""Name"": ""Prezenty"", ""Name_EN"": ""Gifts"" } ] },
  { ""Name"": ""Forma płatności"", ""Name_EN"": ""Payment method"", ""Elems"": [
      { ""Name"": ""Gotówka"", ""Name_EN"": ""Cash"" },
      { ""Name"": ""Karta"", ""Name_EN"": ""Card"" },
      { ""Name"": ""Przelew"", ""Name_EN"": ""Transfer"" } ] }
]";
    }

    public class InitMarkerElem
    {
        public string Name { get; set; }
        public string Name_EN { get; set; }

        public string GetLangName(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, Name, Name_EN);
        }
    }
}
