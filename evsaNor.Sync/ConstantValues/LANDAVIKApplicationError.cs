namespace evsaNor.Sync.ConstantValues
{
    /// <summary>
    /// Error codes of the web API and the client. The server sends them by name or number, so the
    /// names must stay as they are. NoFailure means success.
    /// </summary>
    public enum LANDAVIKApplicationError
    {
        NoFailure = 0,

        // Client side: no answer or an unreadable one.
        WebApiUndefined = 1,
        ConnectionTimeout = 2,
        NoInternetConnection = 3,
        LoginDataIsNotValid = 4,
        ServerCouldNotBeReached = 5,

        // Authorization of a request.
        UnAuthorizedUser = 1001,
        UnAuthorizedUserWrongCredentials = 1002,

        // Account, login and registration.
        LANDAVIKApp_Invalid_Login = 1101,
        LANDAVIKApp_Unknown_Login = 1102,
        LANDAVIKApp_Incorrect_Email = 1103,
        LANDAVIKApp_Password_ToShort = 1104,
        LANDAVIKApp_NoInternetConnection = 1105,
        LANDAVIKApp_ServiceIsNotAvailable = 1106,
        LANDAVIKApp_UserAuthenticate_AccountIsActive = 1107,
        LANDAVIKApp_UserAuthenticate_AccountIsNotActive = 1108,
        LANDAVIKApp_UserAuthenticate_AccountIsMarkedToDelete = 1109,
        LANDAVIKApp_UserRegiser_Error = 1110,
        LANDAVIKApp_UserRegiser_AlreadyExist = 1111,

        // Synchronization start (the PC side answers StartSync with the same numbers).
        SyncObjectsVersionException = 1203,
        LANDAVIKApp_Status_Synchro_Currency = 1204,
    }
}
