namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Which amount field opened CurrencyAmountPrimaryPage; passed as the "OpenedFrom" string
    /// parameter and parsed back.
    /// </summary>
    public enum CurrencyAmountOpenedFromEnum
    {
        NotConvertible,
        FromAccountCurrency,
        FromPrimaryCurrency
    }
}
