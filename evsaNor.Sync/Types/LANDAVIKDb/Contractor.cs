/*
 * Wire form of a contractor together with its seed list. The record inherits its name and a
 * ParentGroup that names its contractor group, links a default subcategory through CategoryInfo,
 * keeps an optional position with place data, and chooses display texts through LangText.Pick.
 * InitData is a JSON array bound onto this class. Each ParentGroup entry in it gives both the id
 * and the name of a ContractorGroup.InitData entry, so a receiver can find the group by either.
 */
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>
    /// Contractor (twin of ContractorEntity). Name_EN and Description_EN are the seed translations
    /// of the Polish Name and Description.
    /// </summary>
    public class Contractor : NamedGroupedBaseItem
    {
        public string AccountNumber { get; set; }
        public bool Active { get; set; }
        public int BirdthYear { get; set; }
        /// <summary>
        /// Default subcategory of the contractor's transactions.
        /// </summary>
        public ForeignKeyInfo CategoryInfo { get; set; }
        public int CategoryStat { get; set; }
        public string Description { get; set; }
        public int Gender { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable, so a contractor without a position keeps them null
        /// rather than at 0,0. The seed contractors leave both out.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        /// <summary>
        /// PlaceId and PlaceJson are kept as plain strings, and this class does not parse them.
        /// </summary>
        public string PlaceId { get; set; }
        public string PlaceJson { get; set; }
        /// <summary>
        /// Receiver and Supplier are separate flags, so one contractor can be both or neither. The
        /// seed JSON gives no Active, Receiver or Supplier, so all three stay false when it is
        /// bound as is.
        /// </summary>
        public bool Receiver { get; set; }
        public bool Supplier { get; set; }
        public string Name_EN { get; set; }
        public string Description_EN { get; set; }

        /// <summary>
        /// Passes Name and then Name_EN to LangText.Pick, with lang and useDefault unchanged. Every
        /// seed entry has both names filled, but its Description and Description_EN are empty
        /// strings, so for seed contractors GetLangDescription receives two empty candidates.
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
        /// Default contractors (JSON list); ParentGroup points at a ContractorGroup.InitData entry.
        /// </summary>
        public static string InitData = @"[
  { ""Name"": ""Supermarket"", ""Name_EN"": ""Supermarket"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000001"", ""Name"": ""Sklepy"", ""Group"": """" } },
  { ""Name"": ""Sklep osiedlowy"", ""Name_EN"": ""Local shop"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000001"", ""Name"": ""Sklepy"", ""Group"": """" } },
  { ""Name"": ""Apteka"", ""Name_EN"": ""Pharmacy"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000001"", ""Name"": ""Sklepy"", ""Group"": """" } },
  { ""Name"": ""Stacja paliw"", ""Name_EN"": ""Petrol station"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000002"", ""Name"": ""Usługi"", ""Group"": """" } },
  { ""Name"": ""Restauracja"", ""Name_EN"": ""Restaurant"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000002"", ""Name"": ""Usługi"", ""Group"": """" } },
  { ""Name"": ""Fryzjer"", ""Name_EN"": ""Hairdresser"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000002"", ""Name"": ""Usługi"", ""Group"": """" } },
  { ""Name"": ""Dostawca energii"", ""Name_EN"": ""Energy supplier"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000003"", ""Name"": ""Rachunki i opłaty"", ""Group"": """" } },
  { ""Name"": ""Operator telefonii"", ""Name_EN"": ""Phone operator"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000003"", ""Name"": ""Rachunki i opłaty"", ""Group"": """" } },
  { ""Name"": ""Wspólnota mieszkaniowa"", ""Name_EN"": ""Housing association"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000003"", ""Name"": ""Rachunki i opłaty"", ""Group"": """" } },
  { ""Name"": ""Pracodawca"", ""Name_EN"": ""Employer"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000004"", ""Name"": ""Praca"", ""Group"": """" } },
  { ""Name"": ""Urząd skarbowy"", ""Name_EN"": ""Tax office"", ""Description"": """", ""Description_EN"": """",
    ""ParentGroup"": { ""Id"": ""3e7b2c40-8f1a-4d2b-b001-000000000005"", ""Name"": ""Urzędy"", ""Group"": """" } }
]";
    }
}
