/*
 * Base for repositories that exchange data with the web API. Each instance lazily builds one
 * WebApiHttpClient and routes every request through it. Every request wrapper first checks network
 * connectivity and then sends the request. On an UnAuthorizedUser error it logs in again with the
 * credentials kept in the parameter repository and resends the request once; if that fails with
 * wrong credentials, the overridable UserRelogin decides on one more resend. Login saves the token
 * and credentials only after GetUser confirms the account has no deletion request. Status, error
 * code and message always describe the last call made through the client.
 */
using evsaNor.ApiCommunication2;
using evsaNor.Repository.Exceptions;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types.UserAccount;
using evsaNor.Sync.Types.UserTable;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evsaNor.Repository.Repositories.ApiRepository
{
    /// <summary>
    /// klasa bazowa do wymiany danych w modelu b2bWeb
    /// </summary>
    public abstract class ApiBaseRepository
    {
        /// <summary>
        /// Created in the constructor. It supplies the stored token when the client is built and
        /// the saved login data for RetryLogin, and Login writes fresh credentials back to it.
        /// </summary>
        protected ParamSqlLiteRepository paramRepository;
        /// <summary>
        /// Stays null until Client is first read. It then lives for the life of this instance.
        /// </summary>
        private WebApiHttpClient _client;
        /// <summary>
        /// Reading any status property or sending any request builds the client the first time.
        /// Each instance therefore has one client, created on demand.
        /// </summary>
        protected WebApiHttpClient Client
        {
            get
            {
                if (_client == null)
                {
                    var address = "https://webapi.example";
                    var setting = Environment.GetEnvironmentVariable("LANDAVIK_WEBAPI");
                    if (!string.IsNullOrEmpty(setting))
                        address = setting.TrimEnd('/');
                    _client = new WebApiHttpClient(address, 
                                                    "api");

                    // TOKEN is static and shared by all instances. Each instance that builds its
                    // client overwrites it with the last token stored in the parameter repository.
                    ApiRequestManager.TOKEN = new LoginTokenContract()
                    {
                        token_type = "bearer",
                        access_token = paramRepository.LastToken
                    };
                }
                return _client;
            }
        }

        /// <summary>
        /// konstruktor klasy
        /// </summary>
        public ApiBaseRepository()
        {
            paramRepository = new ParamSqlLiteRepository();
        }

        /// <summary>
        /// Looks only at the built-in default address, ignoring any LANDAVIK_WEBAPI override, and
        /// matches "test" case-insensitively.
        /// </summary>
        public static bool IsTestServer()
        {
            return "https://webapi.example".ToLower().Contains("test");
        }

        /// <summary>
        /// status ostatniego wywołania
        /// </summary>
        public bool IsRequestSuccess
        {
            get
            {
                // This and the two properties below reflect the outcome of the most recent request
                // on this instance's client, including a retry or re-login.
                return Client.IsRequestSuccess;
            }
        }

        /// <summary>
        /// kod błędu 
        /// bez błędu zwraca LANDAVIKApplicationError.NoFailure
        /// </summary>
        public LANDAVIKApplicationError ErrorCode
        {
            get
            {
                return Client.ErrorCode;
            }
        }

        /// <summary>
        /// opis błędu (podanego przez serwer)
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return Client.ErrorMessage;
            }
        }
        //######################################################################################

        #region logon
        /// <summary>
        /// logowanie asynchroniczne za pomocą użytkownika i hasła
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        protected async Task<bool> Login(string login, string password)
        {
            bool ret = false;

            //jeżlei nie ma połaczenia z siecia
            if (!CrossConnectivity.Current.IsConnected)
            {
                // Marks the client with a no-connection error so that ErrorCode reports it,
                // although no request was sent.
                Client.SetErrorNoInternetConnection();
                return false;
            }

            // Password-grant form fields. The username is trimmed, a null login is passed through
            // as null, and the password is sent unchanged.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "grant_type", "password" },
                { "username", login?.Trim() },
                { "password", password }
            };

            var result = await Client.Login(parameters).ConfigureAwait(false);

            if (Client.IsRequestSuccess)
            {
                //jeżeli konto się nie usunęło lub nie rozpoczęło procesu usuwania
                var account = await GetBaseDataFromApi<B2BGetAccountToUpdate>("GetUser/" + Guid.Empty.ToString()).ConfigureAwait(false);
                // A null account, for example after a failed or offline request, makes the login
                // fail without saving any credentials.
                if (account == null)
                    return false;
                // A deletion request raises AccountDeletingException rather than returning false,
                // so callers must handle that exception separately from an ordinary failed login.
                if (!account.DeleteRequest)
                {
                    // Stores the trimmed login, the password and the new access token. RetryLogin
                    // later reads these values back.
                    paramRepository.SetUserData(login.Trim(), password, result.access_token);
                    
                    ret = true;
                }
                else
                    throw new AccountDeletingException(); 
            }

            // Still false when the token request itself failed.
            return ret;
        }
        /// <summary>
        /// logowanie asynchroniczne poprzez dane przechowywane w bazie danych
        /// </summary>
        /// <returns></returns>
        private async Task<bool> RetryLogin()
        {
            // Expects at least three elements and passes the elements at indexes 1 and 2 to Login
            // as login and password.
            string[] usersData = paramRepository.GetUserData();

            return await this.Login(usersData[1], usersData[2]).ConfigureAwait(false);
        }
        //#########################################################
        /// <summary>
        /// logowanie użytkownika do klasy dziedziczącej po bazie
        /// </summary>
        /// <returns>do nadpisania - dla przeciążonej metody powinien zwracać true w przypadku powodzenia</returns>
        protected virtual bool UserRelogin()
        {
            return false;
        }
        #endregion

        #region api methods
        /// <summary>
        /// When offline, returns default(T) and sends nothing. After a request fails with
        /// UnAuthorizedUser, RetryLogin is attempted. If it succeeds, the request is sent once
        /// more. If it fails, the error code checked next is the one left by that login attempt,
        /// and a wrong-credentials result lets UserRelogin allow a final resend. ret holds the last
        /// response, and AccountDeletingException from the re-login propagates to the caller.
        /// </summary>
        private async Task<T> PostAsync<T>(string path, object objToSend, int timeOut = 0)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return default(T);
                }


                T ret = await Client.PostAsync<T>(path, objToSend,timeOut).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.PostAsync<T>(path, objToSend,timeOut).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.PostAsync<T>(path, objToSend,timeOut).ConfigureAwait(false);

                return ret;
        }
        /// <summary>
        /// Same offline check and re-login sequence as PostAsync. The parameters may be null.
        /// </summary>
        private async Task<T> GetAsync<T>(string path, Dictionary<string, string> parameters = null)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return default(T);
                }

                T ret = await Client.GetAsync<T>(path, parameters).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.GetAsync<T>(path, parameters).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.GetAsync<T>(path, parameters).ConfigureAwait(false);
                
                return ret;
        }
        /// <summary>
        /// Same sequence as PostAsync, for a PUT whose response is read as T.
        /// </summary>
        private async Task<T> PutAsync<T>(string path, object objToSend)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return default(T);
                }

                T ret = await Client.PutAsync<T>(path, objToSend).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.PutAsync<T>(path, objToSend).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.PutAsync<T>(path, objToSend).ConfigureAwait(false);
                
                return ret;
        }
        /// <summary>
        /// Sends the object together with its id. The response is read back as the same type T.
        /// </summary>
        private async Task<T> PutAsync<T>(string path, T objToSend, Guid objId)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return default(T);
                }

                T ret = await Client.PutAsync<T>(path, objToSend, objId).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.PutAsync<T>(path, objToSend, objId).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.PutAsync<T>(path, objToSend, objId).ConfigureAwait(false);
                
                return ret;
        }
        /// <summary>
        /// Returns the client's boolean result of the PUT. It returns false without sending
        /// anything when there is no connection.
        /// </summary>
        private async Task<bool> PutAsync(string path, object objToSend)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return false;
                }

                Boolean ret = await Client.PutAsync(path, objToSend).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.PutAsync(path, objToSend).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.PutAsync(path, objToSend).ConfigureAwait(false);


                return ret;
        }
        /// <summary>
        /// The three DeleteAsync overloads differ only in how the target is identified: by Guid, by
        /// int, or by an object. Each returns false when offline.
        /// </summary>
        private async Task<bool> DeleteAsync(string path, Guid objIdToDelete)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return false;
                }

                Boolean ret = await Client.DeleteAsync(path, objIdToDelete).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.DeleteAsync(path, objIdToDelete).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.DeleteAsync(path, objIdToDelete).ConfigureAwait(false);


                return ret;
        }
        private async Task<bool> DeleteAsync(string path, int objIdToDelete)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return false;
                }

                Boolean ret = await Client.DeleteAsync(path, objIdToDelete).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.DeleteAsync(path, objIdToDelete).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.DeleteAsync(path, objIdToDelete).ConfigureAwait(false);

                return ret;
        }

        private async Task<bool> DeleteAsync(string path, object objToDelete)
        {
                //jeżlei nie ma połaczenia z siecia
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Client.SetErrorNoInternetConnection();
                    return false;
                }

                Boolean ret = await Client.DeleteAsync(path, objToDelete).ConfigureAwait(false);

                //jezeli nastąpił blad autoryzacji
                if ((!Client.IsRequestSuccess) && (Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUser))
                    if (await RetryLogin().ConfigureAwait(false))
                        ret = await Client.DeleteAsync(path, objToDelete).ConfigureAwait(false);
                    else if ((Client.ErrorCode == LANDAVIKApplicationError.UnAuthorizedUserWrongCredentials) && (UserRelogin()))
                        ret = await Client.DeleteAsync(path, objToDelete).ConfigureAwait(false);

                return ret;
        }
        #endregion

        #region secondary api methods
        /// <summary>
        /// The protected methods below are the only way subclasses reach the private wrappers, so
        /// they all inherit the connectivity check and re-login retry.
        /// </summary>
        protected async Task<T> GetBaseDataFromApi<T>(string url, Dictionary<string, string> parameters = null)
        {
            return await GetAsync<T>(url, parameters).ConfigureAwait(false);
        }
        protected async Task<T> PostBaseDataToApi<T>(string url, object objectToPost, int timeOut = 0)
        {
            return await PostAsync<T>(url, objectToPost,timeOut).ConfigureAwait(false);
        }
        /// <summary>
        /// The response body is discarded. The result is the client's success flag after the last
        /// attempt, including any retry.
        /// </summary>
        protected async Task<bool> PostBaseDataToApi(string url, object objectToPost, int timeOut = 0)
        {
            await PostAsync<object>(url, objectToPost,timeOut).ConfigureAwait(false);

            return Client.IsRequestSuccess;                        
        }
        protected async Task<bool> PutBaseDataToApi(string url, object objectToPush)
        {
            // Returns the boolean result of the PUT from the wrapper, including any retry.
            return await PutAsync(url, objectToPush).ConfigureAwait(false);
        }

        #endregion
    }
}
