/*
 * Holds the names used as message keys, so senders and subscribers share one string per event,
 * such as login, synchronization, list refresh or a language change.
 */
namespace landavik.Mobile
{
    public static class LANDAVIKMessages
    {
        /// <summary>
        /// The fields are static but not readonly, so they can be reassigned at run time.
        /// </summary>
        public static string msgUserLoggedIn = "msgUserLoggedIn";

        public static string msgFamilyDbChanged = "msgFamilyDbChanged";
        public static string msgMakeSynchronization = "msgMakeSynchronization";
        public static string msgRefreshTransactionList = "msgRefreshTransactionList";
        public static string msgRefreshTransactionListAppering = "msgRefreshTransactionListAppering";

        public static string msgTransactionLocalizationChanged = "msgTransactionLocalizationChanged";

        public static string msgDictionaryElemChanged = "msgDictionaryElemChanged";


        public static string msgApplicationLanguageChanged = "msgApplicationLanguageChanged";
    }
}
