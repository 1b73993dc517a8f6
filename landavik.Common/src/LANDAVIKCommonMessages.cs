/*
 * String keys that name app messages for parameter changes, theme changes and failed login data.
 */
namespace landavik.Common
{
    public static class LANDAVIKCommonMessages
    {
        public static string msgParamChanged = "msgParamChanged";
        public static string msgThemeChanged = "msgThemeChanged";
        public static string msgLoginDataFailed = "msgLoginDataFailed";
    }
}
