namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Keys of the InitParamBundle entries that pages pass to their view models.
    /// </summary>
    public static class AParameters
    {
        public const string Period = "Period";
        public const string Places = "Places";
    }
}
