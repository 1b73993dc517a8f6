namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Which amount of a transfer opened the currency amount page; passed as the "OpenedFrom"
    /// string parameter and parsed back.
    /// </summary>
    public enum TransactionCurrencyAmountOpenedFromEnum
    {
        FromPrimaryCurrency,
        FromHasCurrency,
        FromOwedCurrency
    }
}
