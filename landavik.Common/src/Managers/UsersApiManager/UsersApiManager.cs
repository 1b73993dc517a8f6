/*
 * Handles account-level web API calls for the signed-in user. These cover login, registration,
 * resending the activation mail, listing, deleting and updating the user's family databases, and
 * registering a trial device. Each call reads its outcome from the inherited Client state
 * (IsRequestSuccess, ErrorCode, ErrorMessage) after the request. Login failures become typed
 * exceptions. Registration and resend failures become user-facing messages, with an empty string
 * meaning success. Stored settings such as login state, the current family database and the last
 * update time come from paramRepository. The family database list combines that stored list with
 * the server's list.
 */
using landavik.Common.Logging;
using landavik.Common.Managers.BaseManagers;
using landavik.Common.Services;
using evsaNor.DataAccess;
using evsaNor.Repository;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Exceptions;
using evsaNor.Repository.Repositories;
using ParamRepository = evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.UserAccount;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sync = evsaNor.Sync;

namespace landavik.Common.Managers.UsersApiManager
{
    public class UsersApiManager : WebApiManager, IUsersApiManager
    {
        public UsersApiManager() : base()
        {
        }

        /// <summary>
        /// The login result is returned only when the client reports success. Otherwise each known
        /// error code is turned into its own exception type, and unknown codes are logged and
        /// thrown as a plain Exception carrying the server message.
        /// </summary>
        public async Task<bool> TryLoginAsync(string login, string password)
        {
            var ret = await base.Login(login, password);

            if (!Client.IsRequestSuccess)
            {
                switch (Client.ErrorCode)
                {
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Invalid_Login:
                        throw new UnauthorizedAccessException();
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserAuthenticate_AccountIsNotActive:
                        throw new AccountNotActivatedException();
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Incorrect_Email:
                        throw new IncorrectEmailAddressException();
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Password_ToShort:
                        throw new PasswordToShortException();
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserAuthenticate_AccountIsMarkedToDelete:
                        throw new AccountDeletingException();
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_ServiceIsNotAvailable:
                        throw new ServiceUnavailableException();
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_NoInternetConnection:
                        throw new NoInternetConnectionException();
                    default:
                        LogManager.LogError(Client.ErrorMessage, "ApiBaseRepository", "Login");
                        throw new Exception(Client.ErrorMessage);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns an empty string on success. On failure it returns a user-facing message chosen
        /// by the error code. Only the default case logs the raw server message.
        /// </summary>
        public async Task<string> Register(string email, string password)
        {
            var ret = string.Empty;

            // The email is sent as both login and mail. The application id and service type are
            // fixed values sent with every registration.
            var p = new
            {
                login = email,
                mail = email,
                pass = password,
                idApp = new Guid("C0563E0C-8FE4-4F2F-97DF-D0B02370DA1B"),
                appServiceType = Sync.ConstantValues.eLANDAVIKApp.AFinance,

            };

            // The response body is ignored. Success or failure is read only from the client's
            // request state on the next line.
            await Client.PostAsync<object>(Client.GetFullAddress("ClientRegister"), p).ConfigureAwait(false);

            if (!Client.IsRequestSuccess)
            {
                switch (Client.ErrorCode)
                {
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserRegiser_Error:
                        ret = "Błąd podczas rejestracji użytkownika!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserRegiser_AlreadyExist:
                        ret = "Użytkownik o podanym loginie już istnieje!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Invalid_Login:
                        ret = "Niepoprawny login użytkownika lub hasło!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserAuthenticate_AccountIsNotActive:
                        ret = "Konto nie zostało jeszcze aktywowane!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Incorrect_Email:
                        ret = "Niepoprawny adres e-mail użytkownika. Nie udało się wysłać powiadomienia!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Password_ToShort:
                        ret = "Hasło nie spełnia wymogów złożoności. Powinno mieć co najmniej sześć znaków.";
                        break;
                    default:
                        ret = "Błąd podczas komunikacji z serwerem.";
                        LogManager.LogError(Client.ErrorMessage, "UsersAzureRepository", "Register");
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Follows the same pattern as Register: an empty string means success, and any error code
        /// not handled below gets a generic communication message plus a log entry.
        /// </summary>
        public async Task<string> ResendMailActivity(string email)
        {
            var ret = string.Empty;

            var p = new
            {
                login = email,
                mail = email,
                idApp = new Guid("C0563E0C-8FE4-4F2F-97DF-D0B02370DA1B"),
                appServiceType = Sync.ConstantValues.eLANDAVIKApp.AFinance,

            };

            await Client.PostAsync<object>(Client.GetFullAddress("ResendMailActivity"), p).ConfigureAwait(false);

            if (!Client.IsRequestSuccess)
            {
                switch (Client.ErrorCode)
                {
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserRegiser_Error:
                        ret = "Błąd podczas wysyłania maila";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Unknown_Login:
                        ret = "Użytkownik o podanym loginie nie istnieje!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_UserAuthenticate_AccountIsActive:
                        ret = "Konto zostało już aktywowane!";
                        break;
                    case Sync.ConstantValues.LANDAVIKApplicationError.LANDAVIKApp_Incorrect_Email:
                        ret = "Niepoprawny adres e-mail użytkownika. Nie udało się wysłać powiadomienia!";
                        break;
                    default:
                        ret = "Błąd podczas komunikacji z serwerem.";
                        LogManager.LogError(Client.ErrorMessage, "UsersAzureRepository", "Register");
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the locally stored list unchanged when neither bLogin nor an active login
        /// applies, or when the server returns null or an empty list. Only a non-empty server list
        /// triggers pruning and merging.
        /// </summary>
        public async Task<List<FamilyDbInfo>> GetCloudFamilyDbList(bool bLogin = false)
        {
            List<UserFamilyDb> familyDbs = null;

            /// na czas logowania lub podczas pracy programu
            if (bLogin || paramRepository.IsActiveLogin())
            {
                familyDbs = await GetMyFamilyDbs();
            }

            var currentFamilyDbId = paramRepository.CurrentFamilyDbId;
            var dbList = paramRepository.GetCurrentFamilyDbList();

            if ((familyDbs != null) && (familyDbs.Count > 0))
            {
                /// usunięcie z aktualnej listy nieaktualnych danych
                for (int i = dbList.Count - 1; i >= 0; i--)
                {
                    var db = dbList[i].Id;
                    var cnt = global::evsaNor.DataAccess.Global.landavikConnection.Table<AccountEntity>().CountAsync(x => x.FamilyDb == db);
                    // Blocks until the local count finishes, so each entry's account count is
                    // known before the removal check.
                    cnt.Wait();

                    if (dbList[i].Id != currentFamilyDbId && cnt.Result <= 0)
                    {
                        dbList.RemoveAt(i);
                    }
                }
                
                foreach (var familyDb in familyDbs)
                {
                    if (!dbList.Any(x => x.Id == familyDb.FamilyDb))
                    {
                        // Only server databases missing from the list are added, and entries
                        // already present keep their stored name and Active flag. With no current
                        // database (Guid.Empty), Active follows the server's LastUsed flag.
                        // Otherwise only the current id is marked Active.
                        dbList.Add(new FamilyDbInfo()
                        {
                            Active = currentFamilyDbId == Guid.Empty ? familyDb.LastUsed : currentFamilyDbId == familyDb.FamilyDb,
                            Id = familyDb.FamilyDb,
                            Name = familyDb.FamilyDbName,
                        });
                    }
                }

                if (bLogin)
                {
                    // First() cannot fail here because the enclosing check guarantees at least one
                    // entry. The user id is stored only during login.
                    paramRepository.SetParamGuid(ParamRepository.eParam.ApiCurrentUserId, familyDbs.First().UserId);
                }

            }

            return dbList;
        }

        public async Task<List<UserFamilyDb>> GetMyFamilyDbs()
        {
            try
            {
                // Any failure is logged and returned as null, which GetCloudFamilyDbList treats as
                // nothing to merge.
                return await GetDataFromApi<List<UserFamilyDb>>("GetMyFamilyDbsMobile");
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "UsersAzureRepository", "GetMyFamilyDbs");
                return null;
            }
        }

        public async Task<bool> DeleteDatabase(Guid id)
        {
            // Without an active login there is nothing on the server to delete, and this reports
            // success without calling the API.
            if (!paramRepository.IsActiveLogin())
            {
                return true;
            }

            try
            {
                // The returned bool is discarded, so true means only that no exception was thrown,
                // not that the server confirmed the deletion.
                await PostDataToApi<bool>("DeleteFamilyDbsMobile", id);
                return true;
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "UsersAzureRepository", "DeleteDatabase");
                return false;
            }
        }


        /// <summary>
        /// Returns right away, and the update runs on a background task whose exceptions are logged
        /// rather than passed to the caller.
        /// </summary>
        public void UpdateUserInfo(bool bAlways)
        {
            if (!paramRepository.IsActiveLogin())
            {
                return;
            }

            // parallel             
            Task.Run(async () =>
            {
                try
                {
                    var fmDbInfo = paramRepository.GetCurrentFamilyDb();
                    if (fmDbInfo == null)
                    {
                        return;
                    }

                    if (!bAlways)
                    {
                        var dtLast = paramRepository.GetParamDateTime(ParamRepository.eParam.ApiLastUpdate);
                        // Throttles updates to one per five hours unless bAlways is set. For
                        // example, after an update at 10:00, a call at 14:00 is skipped and a call
                        // at 15:30 is sent.
                        if (dtLast >= DateTime.Now.AddHours(-5))
                            return;
                    }

                    var dev = AFContainer.DeviceService;

                    var sDevice = dev.GetDevIdent();
                    var sDevOS = dev.GetDevOsIdent();

                    var dto = new UpdateFamilyDb()
                    {
                        typDevice = sDevOS,
                        idDevice = sDevice,
                        idDB = fmDbInfo.Id,
                        sDBName = fmDbInfo.Name
                    };

                    if (await PutDataToApi("UpdateFamilyDb", dto))
                    {
                        // The timestamp is set only after a successful put, so a failed update is
                        // retried on the next call instead of waiting five hours.
                        paramRepository.SetParamDateTime(ParamRepository.eParam.ApiLastUpdate, DateTime.Now);
                    }
                }
                catch (Exception ex)
                {
                    LogErrorManager.LogError(ex, "UsersApiManager", "UpdateUserInfo");
                }
            });
        }

        public async Task RegisterTrial(string devType, string devId)
        {
            try
            {
                // CreateDate uses local device time. The caller supplies the device type and id.
                var dto = new TrialDeviceToRegistry()
                {
                    DevType = devType,
                    idDevice = devId,
                    CreateDate = DateTime.Now,
                };

                await PostDataToApi("RegisterDevice", dto);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers cannot tell whether the device was
                // registered.
                LogErrorManager.LogError(ex, "UsersApiManager", "RegisterTrial");
            }
        }
    }
}
