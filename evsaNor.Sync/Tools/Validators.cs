using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;

namespace evsaNor.Sync.Tools
{
    /// <summary>
    /// Checks of user input: e-mail addresses and Polish bank account numbers (NRB).
    /// </summary>
    public static class Validators
    {
        private static readonly Regex EmailRegex = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// A single address: local part, "@", a domain with at least one dot and a top-level part
        /// of two or more letters. Surrounding spaces are not allowed.
        /// </summary>
        public static bool CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || email.Length > 254)
            {
                return false;
            }

            return EmailRegex.IsMatch(email);
        }

        /// <summary>
        /// An empty number is accepted as it is (accounts need not have one). Otherwise spaces,
        /// dashes and a leading "PL" are removed; the rest must be 26 digits whose IBAN checksum
        /// (mod 97) is right. On success nrb is rewritten in the usual grouping
        /// "CC BBBB BBBB CCCC CCCC CCCC CCCC".
        /// </summary>
        public static bool CheckNRB(ref string nrb)
        {
            if (string.IsNullOrWhiteSpace(nrb))
            {
                return true;
            }

            string digits = nrb.Replace(" ", string.Empty).Replace("-", string.Empty).Replace("\t", string.Empty).ToUpperInvariant();
            if (digits.StartsWith("PL"))
            {
                digits = digits.Substring(2);
            }

            if (digits.Length != 26 || !digits.All(c => c >= '0' && c <= '9'))
            {
                return false;
            }

            // IBAN check: the 24-digit BBAN, then "PL" as 25 21, then the 2 check digits; the
            // whole number mod 97 must be 1.
            string rearranged = digits.Substring(2) + "2521" + digits.Substring(0, 2);
            if (BigInteger.Parse(rearranged) % 97 != 1)
            {
                return false;
            }

            string grouped = digits.Substring(0, 2);
            for (int i = 2; i < 26; i += 4)
            {
                grouped += " " + digits.Substring(i, 4);
            }

            nrb = grouped;
            return true;
        }
    }
}
