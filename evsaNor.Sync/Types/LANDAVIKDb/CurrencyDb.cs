using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>
    /// Currency (twin of CurrencyEntity): Name is the ISO code, NameLong the Polish full name
    /// (NameLong_EN its seed translation), LangId the culture that formats its amounts, and
    /// RateOfExchange its mid rate in PLN as of DateROE.
    /// </summary>
    public class CurrencyDb : NamedBaseItem
    {
        public bool Active { get; set; }
        public DateTime? DateROE { get; set; }
        public string LangId { get; set; }
        public string NameLong { get; set; }
        public int Order { get; set; }
        public decimal RateOfExchange { get; set; }
        public string NameLong_EN { get; set; }

        public string GetLangNameLong(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, NameLong, NameLong_EN);
        }

        /// <summary>
        /// Default currencies (JSON list). Only PLN has a known rate (1); the others get theirs
        /// from the exchange-rate table when first needed.
        /// </summary>
        public static string InitData = @"[
  { ""Name"": ""PLN"", ""NameLong"": ""Złoty polski"", ""NameLong_EN"": ""Polish zloty"", ""LangId"": ""pl-PL"", ""Order"": 10, ""RateOfExchange"": 1.0 },
  { ""Name"": ""EUR"", ""NameLong"": ""Euro"", ""NameLong_EN"": ""Euro"", ""LangId"": ""de-DE"", ""Order"": 20, ""RateOfExchange"": 0 },
  { ""Name"": ""USD"", ""NameLong"": ""Dolar amerykański"", ""NameLong_EN"": ""US dollar"", ""LangId"": ""en-US"", ""Order"": 30, ""RateOfExchange"": 0 },
  { ""Name"": ""GBP"", ""NameLong"": ""Funt szterling"", ""NameLong_EN"": ""Pound sterling"", ""LangId"": ""en-GB"", ""Order"": 40, ""RateOfExchange"": 0 },
  { ""Name"": ""CHF"", ""NameLong"": ""Frank szwajcarski"", ""NameLong_EN"": ""Swiss franc"", ""LangId"": ""de-CH"", ""Order"": 50, ""RateOfExchange"": 0 },
  { ""Name"": ""CZK"", ""NameLong"": ""Korona czeska"", ""NameLong_EN"": ""Czech koruna"", ""LangId"": ""cs-CZ"", ""Order"": 60, ""RateOfExchange"": 0 },
  { ""Name"": ""RUB"", ""NameLong"": ""Rubel rosyjski"", ""NameLong_EN"": ""Russian rouble"", ""LangId"": ""ru-RU"", ""Order"": 70, ""RateOfExchange"": 0 },
  { ""Name"": ""CNY"", ""NameLong"": ""Juan chiński"", ""NameLong_EN"": ""Chinese yuan"", ""LangId"": ""zh-CN"", ""Order"": 80, ""RateOfExchange"": 0 },
  { ""Name"": ""EGP"", ""NameLong"": ""Funt egipski"", ""NameLong_EN"": ""Egyptian pound"", ""LangId"": ""ar-EG"", ""Order"": 90, ""RateOfExchange"": 0 }
]";
    }
}
