/*
 * Wire form of an account group together with its seed list. The translated name fields and the
 * description pair feed LangText.Pick, and InitData is a JSON array that binds by property name
 * onto this class. Unlike an account, a group has no ParentGroup, because it derives from
 * NamedBaseItem directly.
 */
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>
    /// Account group (twin of AccountGroupEntity). The Name_XX fields are the seed translations of
    /// Name (Polish); groups are shared by every family database and keep their seed ids.
    /// </summary>
    public class AccountGroup : NamedBaseItem
    {
        public bool Active { get; set; }
        /// <summary>
        /// Availability, Cash and Credit are bytes here, not bools as Availability is on Account,
        /// and the seed data writes them as 0 or 1.
        /// </summary>
        public byte Availability { get; set; }
        /// <summary>
        /// In the seed list only the first group has Cash 1, only the third has Credit 1, and only
        /// the fourth has Availability 0.
        /// </summary>
        public byte Cash { get; set; }
        public byte Credit { get; set; }
        public string Description { get; set; }
        public int Form { get; set; }
        /// <summary>
        /// Order is a byte here but an int on Account and CurrencyDb, and the seed groups number it
        /// 1 to 4.
        /// </summary>
        public byte Order { get; set; }
        public string Name_AR { get; set; }
        public string Name_DE { get; set; }
        public string Name_EN { get; set; }
        public string Name_ES { get; set; }
        public string Name_PT { get; set; }
        public string Name_RU { get; set; }
        public string Name_ZH { get; set; }
        public string Description_EN { get; set; }

        /// <summary>
        /// The arguments reach LangText.Pick in this order: Name, then Name_EN, Name_DE, Name_ES,
        /// Name_PT, Name_RU, Name_ZH and Name_AR. Adding a language means adding both a Name_XX
        /// property and an argument here.
        /// </summary>
        public string GetLangName(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, Name, Name_EN, Name_DE, Name_ES, Name_PT, Name_RU, Name_ZH, Name_AR);
        }

        /// <summary>
        /// Only Description and Description_EN are offered, so a description has two candidates
        /// where a name has eight.
        /// </summary>
        public string GetLangDescription(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, Description, Description_EN);
        }

        /// <summary>
        /// Default account groups (JSON list). The ids of the cash and bank-account groups are the
        /// ones evsaNor.Repository.Types.ConstantValues names.
        /// </summary>
        public static string InitData = @"[
  { ""Id"": ""9c1f0a10-5d3b-4c6e-9a01-000000000001"", ""Order"": 1, ""Cash"": 1, ""Credit"": 0, ""Availability"": 1, ""Form"": 0,
    ""Name"": ""Gotówka"", ""Name_EN"": ""Cash"", ""Name_DE"": ""Bargeld"", ""Name_ES"": ""Efectivo"", ""Name_PT"": ""Dinheiro"",
    ""Name_RU"": ""Наличные"", ""Name_ZH"": ""现金"", ""Name_AR"": ""نقدا"",
    ""Description"": ""Pieniądze w portfelu i w domu"", ""Description_EN"": ""Money in the wallet and at home"" },
  { ""Id"": ""9c1f0a10-5d3b-4c6e-9a01-000000000002"", ""Order"": 2, ""Cash"": 0, ""Credit"": 0, ""Availability"": 1, ""Form"": 0,
    ""Name"": ""Rachunki bankowe"", ""Name_EN"": ""Bank accounts"", ""Name_DE"": ""Bankkonten"", ""Name_ES"": ""Cuentas bancarias"", ""Name_PT"": ""Contas bancárias"",
    ""Name_RU"": ""Банковские счета"", ""Name_ZH"": ""银行账户"", ""Name_AR"": ""حسابات بنكية"",
    ""Description"": ""Rachunki osobiste i firmowe"", ""Description_EN"": ""Personal and business accounts"" },
  { ""Id"": ""9c1f0a10-5d3b-4c6e-9a01-000000000003"", ""Order"": 3, ""Cash"": 0, ""Credit"": 1, ""Availability"": 1, ""Form"": 0,
    ""Name"": ""Karty kredytowe"", ""Name_EN"": ""Credit cards"", ""Name_DE"": ""Kreditkarten"", ""Name_ES"": ""Tarjetas de crédito"", ""Name_PT"": ""Cartões de crédito"",
    ""Name_RU"": ""Кредитные карты"", ""Name_ZH"": ""信用卡"", ""Name_AR"": ""بطاقات الائتمان"",
    ""Description"": ""Karty i linie kredytowe"", ""Description_EN"": ""Cards and credit lines"" },
  { ""Id"": ""9c1f0a10-5d3b-4c6e-9a01-000000000004"", ""Order"": 4, ""Cash"": 0, ""Credit"": 0, ""Availability"": 0, ""Form"": 0,
    ""Name"": ""Oszczędności"", ""Name_EN"": ""Savings"", ""Name_DE"": ""Ersparnisse"", ""Name_ES"": ""Ahorros"", ""Name_PT"": ""Poupanças"",
    ""Name_RU"": ""Сбережения"", ""Name_ZH"": ""储蓄"", ""Name_AR"": ""مدخرات"",
    ""Description"": ""Lokaty i konta oszczędnościowe"", ""Description_EN"": ""Deposits and savings accounts"" }
]";
    }
}
