// Stand-in for the web API's accounts, family databases, mails, logs and sessions (stubs/WebApi):
// what the routes of WebApiServer do, over StoreData, under one lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Tools;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.UserAccount;
using Newtonsoft.Json;

namespace WebApi
{
    public partial class WebApiStore
    {
        /// <summary>
        /// The client asks for at least six characters (UsersApiManager.Register's message).
        /// </summary>
        public const int MinPasswordLength = 6;
        /// <summary>
        /// Lifetime of a token; an expired one gets 401 UnAuthorizedUser and the app logs in again.
        /// </summary>
        public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(24);
        /// <summary>
        /// Name of the database a new account gets at registration (the app needs one, see
        /// LoginViewModel: an empty list reads as wrong login data).
        /// </summary>
        public const string DefaultFamilyDbName = "Moja baza";

        private readonly object _lock = new object();
        private readonly StoreData _data;
        private readonly string _dataFile;
        private readonly Dictionary<string, TokenRecord> _tokens = new Dictionary<string, TokenRecord>();

        private class TokenRecord
        {
            public Guid UserId;
            public DateTime Expires;
            /// <summary>
            /// Names the login session in stored data without keeping the token itself.
            /// </summary>
            public string SessionId;
        }

        /// <summary>
        /// Activates accounts at registration (no activation link needed).
        /// </summary>
        public bool ActivateAll { get; set; }

        /// <summary>
        /// Base of the links written into mails (the server's own address).
        /// </summary>
        public string BaseAddress { get; set; } = string.Empty;

        public WebApiStore(string dataFile = null)
        {
            _dataFile = string.IsNullOrWhiteSpace(dataFile) ? null : Path.GetFullPath(dataFile);
            _data = (_dataFile != null && File.Exists(_dataFile))
                ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(_dataFile)) ?? new StoreData()
                : new StoreData();
        }

        /// <summary>
        /// Writes the data file (if any); called under the lock after every change.
        /// </summary>
        private void Save()
        {
            if (_dataFile == null)
            {
                return;
            }

            string tmp = _dataFile + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(_data, Formatting.Indented));
            File.Move(tmp, _dataFile, true);
        }

        public static string NormalizeEmail(string email)
        {
            return (email ?? string.Empty).Trim().ToLowerInvariant();
        }

        private UserRecord FindUserLocked(string email)
        {
            string e = NormalizeEmail(email);
            return _data.Users.FirstOrDefault(u => u.Email == e);
        }

        private void AddMailLocked(string email, string kind, string link)
        {
            _data.Mails.Add(new MailRecord { Email = email, Kind = kind, Link = link, Sent = DateTime.Now });
        }

        private string ActivationLink(string email)
        {
            return BaseAddress + "/activate?email=" + Uri.EscapeDataString(email);
        }

        #region accounts

        /// <summary>
        /// api/ClientRegister: a new, not yet activated account with one empty family database,
        /// and an activation mail.
        /// </summary>
        public UserRecord Register(string login, string mail, string password, Guid idApp, int appServiceType)
        {
            string email = NormalizeEmail(string.IsNullOrWhiteSpace(mail) ? login : mail);
            if (!Validators.CheckEmail(email))
            {
                throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Incorrect_Email, "Niepoprawny adres e-mail");
            }

            if (string.IsNullOrEmpty(password) || password.Length < MinPasswordLength)
            {
                throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Password_ToShort, "Hasło powinno mieć co najmniej sześć znaków");
            }

            lock (_lock)
            {
                if (FindUserLocked(email) != null)
                {
                    throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_UserRegiser_AlreadyExist, "Użytkownik o podanym loginie już istnieje");
                }

                var user = new UserRecord
                {
                    Id = Guid.NewGuid(),
                    Email = email,
                    PasswordHash = PasswordHasher.Hash(password),
                    Activated = ActivateAll,
                    Registered = DateTime.Now,
                    IdApp = idApp,
                    AppServiceType = appServiceType,
                };
                _data.Users.Add(user);
                _data.FamilyDbs.Add(new FamilyDbRecord
                {
                    Id = Guid.NewGuid(),
                    Name = DefaultFamilyDbName,
                    UserId = user.Id,
                    LastUsed = false,
                    Created = DateTime.Now,
                    PrimaryCurrency = string.Empty,
                });
                AddMailLocked(email, "activation", ActivationLink(email));
                Save();
                return Copy(user);
            }
        }

        /// <summary>
        /// api/ResendMailActivity.
        /// </summary>
        public void ResendMailActivity(string login, string mail)
        {
            string email = NormalizeEmail(string.IsNullOrWhiteSpace(mail) ? login : mail);
            if (!Validators.CheckEmail(email))
            {
                throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Incorrect_Email, "Niepoprawny adres e-mail");
            }

            lock (_lock)
            {
                var user = FindUserLocked(email);
                if (user == null)
                {
                    throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Unknown_Login, "Użytkownik o podanym loginie nie istnieje");
                }

                if (user.Activated)
                {
                    throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_UserAuthenticate_AccountIsActive, "Konto zostało już aktywowane");
                }

                AddMailLocked(email, "activation", ActivationLink(email));
                Save();
            }
        }

        /// <summary>
        /// What the activation mail's link does. False for an unknown e-mail.
        /// </summary>
        public bool Activate(string email)
        {
            lock (_lock)
            {
                var user = FindUserLocked(email);
                if (user == null)
                {
                    return false;
                }

                user.Activated = true;
                Save();
                return true;
            }
        }

        /// <summary>
        /// POST /token (password grant). A wrong password and an unknown login give the same
        /// answer, LANDAVIKApp_Invalid_Login, the code UsersApiManager.TryLoginAsync turns into the
        /// "incorrect login data" state; a right password on a not activated account gives
        /// AccountIsNotActive, for which the login page offers to resend the mail.
        /// </summary>
        public string IssueToken(string grantType, string userName, string password)
        {
            if (!string.Equals(grantType, "password", StringComparison.Ordinal))
            {
                throw new ApiException(400, "unsupported_grant_type", "Obsługiwany jest tylko grant_type=password");
            }

            lock (_lock)
            {
                var user = FindUserLocked(userName);
                if (user == null || !PasswordHasher.Verify(password ?? string.Empty, user.PasswordHash))
                {
                    throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Invalid_Login, "Niepoprawny login użytkownika lub hasło");
                }

                if (!user.Activated)
                {
                    throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_UserAuthenticate_AccountIsNotActive, "Konto nie zostało jeszcze aktywowane");
                }

                string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                _tokens[token] = new TokenRecord { UserId = user.Id, Expires = DateTime.UtcNow + TokenLifetime, SessionId = Guid.NewGuid().ToString("N") };
                return token;
            }
        }

        /// <summary>
        /// The user of "Authorization: bearer &lt;token&gt;". A missing, unknown or expired token
        /// is 401 UnAuthorizedUser: the code on which ApiBaseRepository logs in again with the
        /// stored credentials and repeats the call.
        /// </summary>
        public UserRecord Authenticate(string authorizationHeader)
        {
            return Authenticate(authorizationHeader, out _);
        }

        /// <summary>
        /// Also gives the id of the login session (one per token).
        /// </summary>
        public UserRecord Authenticate(string authorizationHeader, out string sessionId)
        {
            sessionId = null;
            string token = null;
            if (!string.IsNullOrWhiteSpace(authorizationHeader))
            {
                string[] parts = authorizationHeader.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && string.Equals(parts[0], "bearer", StringComparison.OrdinalIgnoreCase))
                {
                    token = parts[1].Trim();
                }
            }

            lock (_lock)
            {
                if (token != null && _tokens.TryGetValue(token, out TokenRecord rec))
                {
                    var user = _data.Users.FirstOrDefault(u => u.Id == rec.UserId);
                    if (rec.Expires > DateTime.UtcNow && user != null)
                    {
                        sessionId = rec.SessionId;
                        return Copy(user);
                    }

                    _tokens.Remove(token);
                }
            }

            throw new ApiException(401, LANDAVIKApplicationError.UnAuthorizedUser, "Sesja wygasła lub brak autoryzacji");
        }

        /// <summary>
        /// api/ResetPassword: records the request and the mail with its link.
        /// </summary>
        public PasswordResetRecord RequestPasswordReset(UserRecord user)
        {
            lock (_lock)
            {
                var rec = new PasswordResetRecord
                {
                    UserId = user.Id,
                    Email = user.Email,
                    Code = Guid.NewGuid().ToString("N"),
                    Requested = DateTime.Now,
                };
                _data.PasswordResets.Add(rec);
                AddMailLocked(user.Email, "reset", BaseAddress + "/resetpassword?code=" + rec.Code + "&password=");
                Save();
                return Copy(rec);
            }
        }

        /// <summary>
        /// What the reset mail's link does: sets the new password and ends the user's sessions.
        /// </summary>
        public void ResetPassword(string code, string newPassword)
        {
            if (string.IsNullOrEmpty(newPassword) || newPassword.Length < MinPasswordLength)
            {
                throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Password_ToShort, "Hasło powinno mieć co najmniej sześć znaków");
            }

            lock (_lock)
            {
                var rec = _data.PasswordResets.FirstOrDefault(r => r.Code == code && !r.Used);
                var user = rec == null ? null : _data.Users.FirstOrDefault(u => u.Id == rec.UserId);
                if (user == null)
                {
                    throw ApiException.BadRequest("Nieznany lub wykorzystany kod resetu hasła");
                }

                rec.Used = true;
                user.PasswordHash = PasswordHasher.Hash(newPassword);
                foreach (var k in _tokens.Where(t => t.Value.UserId == user.Id).Select(t => t.Key).ToList())
                {
                    _tokens.Remove(k);
                }

                Save();
            }
        }

        #endregion accounts

        #region family databases

        /// <summary>
        /// api/GetMyFamilyDbsMobile, oldest first.
        /// </summary>
        public List<UserFamilyDb> GetFamilyDbs(UserRecord user)
        {
            lock (_lock)
            {
                return _data.FamilyDbs
                    .Where(d => d.UserId == user.Id)
                    .OrderBy(d => d.Created)
                    .Select(d => new UserFamilyDb { FamilyDb = d.Id, FamilyDbName = d.Name, LastUsed = d.LastUsed, UserId = d.UserId })
                    .ToList();
            }
        }

        /// <summary>
        /// The user's database; created for the user when it does not exist and a name is given
        /// (createName != null); 403 when another user's.
        /// </summary>
        private FamilyDbRecord GetOwnDbLocked(UserRecord user, Guid id, string createName)
        {
            if (id == Guid.Empty)
            {
                throw ApiException.BadRequest("Brak identyfikatora bazy");
            }

            var db = _data.FamilyDbs.FirstOrDefault(d => d.Id == id);
            if (db == null)
            {
                if (createName == null)
                {
                    throw new ApiException(404, "unknown_family_db", "Nieznana baza " + id);
                }

                db = new FamilyDbRecord
                {
                    Id = id,
                    Name = createName,
                    UserId = user.Id,
                    Created = DateTime.Now,
                    PrimaryCurrency = string.Empty,
                };
                _data.FamilyDbs.Add(db);
            }
            else if (db.UserId != user.Id)
            {
                throw new ApiException(403, "family_db_of_another_user", "Baza " + id + " należy do innego użytkownika");
            }

            return db;
        }

        /// <summary>
        /// api/UpdateFamilyDb: registers a database created on the device, renames it, marks it as
        /// the user's last used one and records the device.
        /// </summary>
        public void UpdateFamilyDb(UserRecord user, UpdateFamilyDb dto)
        {
            if (dto == null)
            {
                throw ApiException.BadRequest("Brak danych");
            }

            lock (_lock)
            {
                var db = GetOwnDbLocked(user, dto.idDB, dto.sDBName ?? string.Empty);
                if (!string.IsNullOrWhiteSpace(dto.sDBName))
                {
                    db.Name = dto.sDBName;
                }

                foreach (var other in _data.FamilyDbs.Where(d => d.UserId == user.Id))
                {
                    other.LastUsed = other.Id == db.Id;
                }

                if (!string.IsNullOrWhiteSpace(dto.idDevice))
                {
                    var dev = db.Devices.FirstOrDefault(d => d.idDevice == dto.idDevice);
                    if (dev == null)
                    {
                        dev = new DeviceRecord { idDevice = dto.idDevice };
                        db.Devices.Add(dev);
                    }

                    dev.typDevice = dto.typDevice;
                    dev.LastSeen = DateTime.Now;
                }

                Save();
            }
        }

        /// <summary>
        /// api/DeleteFamilyDbsMobile: the database with its synchronized data. False when the
        /// user has no such database.
        /// </summary>
        public bool DeleteFamilyDb(UserRecord user, Guid id)
        {
            lock (_lock)
            {
                var db = _data.FamilyDbs.FirstOrDefault(d => d.Id == id);
                if (db == null)
                {
                    return false;
                }

                if (db.UserId != user.Id)
                {
                    throw new ApiException(403, "family_db_of_another_user", "Baza " + id + " należy do innego użytkownika");
                }

                _data.FamilyDbs.Remove(db);
                _data.Sync.Remove(id);
                Save();
                return true;
            }
        }

        #endregion family databases

        #region logs

        public void AddLogs(UserRecord user, IEnumerable<AppLogData> entries)
        {
            lock (_lock)
            {
                foreach (var e in entries ?? Enumerable.Empty<AppLogData>())
                {
                    if (e != null)
                    {
                        _data.Logs.Add(new LogRecord { Received = DateTime.Now, UserId = user.Id, Entry = e });
                    }
                }

                Save();
            }
        }

        #endregion logs

        #region reading (test routes and in-process tests)

        private static T Copy<T>(T o)
        {
            return o == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));
        }

        public UserRecord FindUser(string email)
        {
            lock (_lock)
            {
                return Copy(FindUserLocked(email));
            }
        }

        public List<UserRecord> Users()
        {
            lock (_lock)
            {
                return Copy(_data.Users);
            }
        }

        /// <summary>
        /// Mails sent to the address, or all mails when email is empty.
        /// </summary>
        public List<MailRecord> Mails(string email = null)
        {
            string e = NormalizeEmail(email);
            lock (_lock)
            {
                return Copy(_data.Mails.Where(m => e.Length == 0 || m.Email == e).ToList());
            }
        }

        public List<PasswordResetRecord> PasswordResets(string email = null)
        {
            string e = NormalizeEmail(email);
            lock (_lock)
            {
                return Copy(_data.PasswordResets.Where(m => e.Length == 0 || m.Email == e).ToList());
            }
        }

        public List<LogRecord> Logs(string email = null)
        {
            string e = NormalizeEmail(email);
            lock (_lock)
            {
                var ids = _data.Users.Where(u => e.Length == 0 || u.Email == e).Select(u => u.Id).ToHashSet();
                return Copy(_data.Logs.Where(l => e.Length == 0 || ids.Contains(l.UserId)).ToList());
            }
        }

        public List<FamilyDbRecord> FamilyDbs(string email = null)
        {
            string e = NormalizeEmail(email);
            lock (_lock)
            {
                var ids = _data.Users.Where(u => e.Length == 0 || u.Email == e).Select(u => u.Id).ToHashSet();
                return Copy(_data.FamilyDbs.Where(d => e.Length == 0 || ids.Contains(d.UserId)).ToList());
            }
        }

        public List<SyncRunRecord> SyncRuns(Guid? familyDb = null)
        {
            lock (_lock)
            {
                return Copy(_data.SyncRuns.Where(r => familyDb == null || r.FamilyDb == familyDb).ToList());
            }
        }

        #endregion reading
    }
}
