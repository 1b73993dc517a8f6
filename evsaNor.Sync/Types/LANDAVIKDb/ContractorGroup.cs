/*
 * Wire form of a contractor group together with its five seed groups. The record has no
 * ParentGroup, because it derives from NamedBaseItem directly, and its display texts come from
 * LangText.Pick over the name and description pairs. The seed ids are the fixed keys that
 * Contractor.InitData refers to, so changing one here means changing the matching ParentGroup
 * entries there.
 */
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>
    /// Contractor group (twin of ContractorGroupEntity). Name_EN and Description_EN are the seed
    /// translations of the Polish Name and Description.
    /// </summary>
    public class ContractorGroup : NamedBaseItem
    {
        public bool Active { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Form is a byte here, while AccountGroup.Form is an int. The seed groups give no Form, so
        /// it stays 0 when the JSON is bound as is.
        /// </summary>
        public byte Form { get; set; }
        public string Name_EN { get; set; }
        public string Description_EN { get; set; }

        /// <summary>
        /// Each seed group fills Name, Name_EN and both descriptions, so either text always has two
        /// non-empty candidates.
        /// </summary>
        public string GetLangName(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, Name, Name_EN);
        }

        public string GetLangDescription(string lang, bool useDefault)
        {
            return LangText.Pick(lang, useDefault, Description, Description_EN);
        }

        /// <summary>
        /// Default contractor groups (JSON list); Contractor.InitData points at them by these ids.
        /// </summary>
        public static string InitData = @"[
  { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000001"", ""Name"": ""Sklepy"", ""Name_EN"": ""Shops"",
    ""Description"": ""Sklepy i supermarkety"", ""Description_EN"": ""Shops and supermarkets"" },
  { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000002"", ""Name"": ""Usługi"", ""Name_EN"": ""Services"",
    ""Description"": ""Usługodawcy"", ""Description_EN"": ""Service providers"" },
  { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000003"", ""Name"": ""Rachunki i opłaty"", ""Name_EN"": ""Bills and fees"",
    ""Description"": ""Media, telefon, czynsz"", ""Description_EN"": ""Utilities, phone, rent"" },
  { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000004"", ""Name"": ""Praca"", ""Name_EN"": ""Work"",
    ""Description"": ""Pracodawcy i zleceniodawcy"", ""Description_EN"": ""Employers and clients"" },
  { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000005"", ""Name"": ""Urzędy"", ""Name_EN"": ""Offices"",
    ""Description"": ""Urzędy i instytucje"", ""Description_EN"": ""Public offices and institutions"" }
]";
    }
}
