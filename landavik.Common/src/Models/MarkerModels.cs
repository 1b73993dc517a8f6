/*
 * Declares a callback type that takes one TransactionsMarker and returns nothing.
 */
using evsaNor.Sync.ConstantValues;


namespace landavik.Common.Models
{
    public delegate void GetMarkerElemFromDictionaryRequestDelegate(TransactionsMarker mr);
}
