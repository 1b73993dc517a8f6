namespace evsaNor.Sync.Types
{
    /// <summary>
    /// Picks the text of a seed record for a language. The base text is Polish; a language with
    /// no text of its own gives the base text when useDefault is set, otherwise an empty string.
    /// </summary>
    internal static class LangText
    {
        internal static string Pick(string lang, bool useDefault, string pl, string en,
            string de = null, string es = null, string pt = null, string ru = null, string zh = null, string ar = null)
        {
            string code = (lang ?? string.Empty).Trim();
            code = code.Length >= 2 ? code.Substring(0, 2).ToLowerInvariant() : code.ToLowerInvariant();

            string text;
            switch (code)
            {
                case "pl": text = pl; break;
                case "en": text = en; break;
                case "de": text = de; break;
                case "es": text = es; break;
                case "pt": text = pt; break;
                case "ru": text = ru; break;
                case "zh": text = zh; break;
                case "ar": text = ar; break;
                default: text = null; break;
            }

            if (string.IsNullOrWhiteSpace(text) && useDefault)
            {
                text = pl;
            }

            return text ?? string.Empty;
        }
    }
}
