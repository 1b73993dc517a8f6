using System;
using System.Security.Cryptography;

namespace evsaNor.Sync
{
    /// <summary>
    /// Content hashes of document files: SHA-256 as lower-case hex, compared by both sync sides.
    /// </summary>
    public static class StringHashing
    {
        public static string GetHash(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToHexString(sha.ComputeHash(data ?? Array.Empty<byte>())).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Case-insensitive, so a hash written in upper-case hex also matches.
        /// </summary>
        public static bool VerifyHash(byte[] data, string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return false;
            }

            return string.Equals(GetHash(data), hash.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
