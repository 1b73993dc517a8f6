namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Mode of WarrantiesReturnsPage; passed as the "Type" string parameter and parsed back.
    /// Warranties is the name the callers send, so it parses to Warranty.
    /// </summary>
    public enum WarrantiesReturnsEnum
    {
        Warranty,
        Returns,
        Warranties = Warranty
    }
}
