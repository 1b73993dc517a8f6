/*
 * Wire form of an account: it inherits key, audit stamps, name and ParentGroup from
 * NamedGroupedBaseItem, and links its contractor, currency and user by ForeignKeyInfo rather than
 * by bare Guid.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Account (twin of AccountEntity).</summary>
    public class Account : NamedGroupedBaseItem
    {
        public string AccountNumber { get; set; }
        public bool Active { get; set; }
        public bool Availability { get; set; }
        public ForeignKeyInfo ContractorInfo { get; set; }
        public ForeignKeyInfo CurrencyInfo { get; set; }
        public ForeignKeyInfo UserInfo { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public DateTime EstablishmentDate { get; set; }
        public decimal Limit { get; set; }
        public int Order { get; set; }
        public DateTime? VerificationDate { get; set; }
    }
}
