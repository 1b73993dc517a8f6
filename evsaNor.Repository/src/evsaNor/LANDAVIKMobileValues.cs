/*
 * Fixed strings and limits shared by the app: API and portal base addresses, the API path segment,
 * a version string, a field length cap of 100 and a device language marker.
 */
namespace evsaNor
{
    public static class LANDAVIKMobileValues
    {
        public const string UrlApiServer = "https://webapi-service.example";
        public const string UrlApiVersion = "api";
        public const string UrlPortal = "https://portal-one.example";
        public const string Urlf4fPortal = "https://portal-two.example";
        public const string LastVerUpdateInfo = "2.0.0.0";

        public const int CUField_MaxLength = 100;
        public const string LangDevice = "DEVICE";
    }
}
