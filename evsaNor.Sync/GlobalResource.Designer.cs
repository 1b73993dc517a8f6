namespace evsaNor.Sync {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the style of the StronglyTypedResourceBuilder output; keep it in step
    // with GlobalResource.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class GlobalResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal GlobalResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("evsaNor.Sync.GlobalResource", typeof(GlobalResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Portfel.
        /// </summary>
        public static string AccountWallet {
            get {
                return ResourceManager.GetString("AccountWallet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Gotówka w portfelu.
        /// </summary>
        public static string AccountWalletDescription {
            get {
                return ResourceManager.GetString("AccountWalletDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Błąd komunikacji z serwerem..
        /// </summary>
        public static string ApiErrorCommunication {
            get {
                return ResourceManager.GetString("ApiErrorCommunication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nieznany błąd komunikacji z serwerem..
        /// </summary>
        public static string ApiErrorCommunicationUnknown {
            get {
                return ResourceManager.GetString("ApiErrorCommunicationUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Anuluj.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Zamknij.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Błąd.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Język urządzenia.
        /// </summary>
        public static string Lang_Device {
            get {
                return ResourceManager.GetString("Lang_Device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Angielski.
        /// </summary>
        public static string Lang_EN {
            get {
                return ResourceManager.GetString("Lang_EN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Polski.
        /// </summary>
        public static string Lang_PL {
            get {
                return ResourceManager.GetString("Lang_PL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Proszę czekać....
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Synchronizacja jest już w toku..
        /// </summary>
        public static string Sync_AlreadyRunning {
            get {
                return ResourceManager.GetString("Sync_AlreadyRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Przerwij synchronizację.
        /// </summary>
        public static string Sync_Cancel {
            get {
                return ResourceManager.GetString("Sync_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Potwierdź dane na komputerze..
        /// </summary>
        public static string Sync_ConfirmDataOnComputer {
            get {
                return ResourceManager.GetString("Sync_ConfirmDataOnComputer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Pobieranie dokumentów: {0} z {1}.
        /// </summary>
        public static string Sync_DownloadingDoc {
            get {
                return ResourceManager.GetString("Sync_DownloadingDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Pobieranie i zapisywanie danych....
        /// </summary>
        public static string Sync_DownloadingSavingData {
            get {
                return ResourceManager.GetString("Sync_DownloadingSavingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Błąd synchronizacji..
        /// </summary>
        public static string Sync_Error {
            get {
                return ResourceManager.GetString("Sync_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Synchronizacja została przerwana..
        /// </summary>
        public static string Sync_Error_Cancel {
            get {
                return ResourceManager.GetString("Sync_Error_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się pobrać dokumentów..
        /// </summary>
        public static string Sync_Error_DownloadingDoc {
            get {
                return ResourceManager.GetString("Sync_Error_DownloadingDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Synchronizacja zakończyła się błędem..
        /// </summary>
        public static string Sync_Error_End {
            get {
                return ResourceManager.GetString("Sync_Error_End", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się wysłać danych..
        /// </summary>
        public static string Sync_Error_FailedSendData {
            get {
                return ResourceManager.GetString("Sync_Error_FailedSendData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Program na komputerze jest zalogowany na innego użytkownika..
        /// </summary>
        public static string Sync_Error_GarbeLiaFoundWithAnotherUser {
            get {
                return ResourceManager.GetString("Sync_Error_GarbeLiaFoundWithAnotherUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Otrzymano nieprawidłowe dane..
        /// </summary>
        public static string Sync_Error_InvalidDataReceived {
            get {
                return ResourceManager.GetString("Sync_Error_InvalidDataReceived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się zalogować do synchronizacji..
        /// </summary>
        public static string Sync_Error_Login {
            get {
                return ResourceManager.GetString("Sync_Error_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się nawiązać połączenia..
        /// </summary>
        public static string Sync_Error_NotConnect {
            get {
                return ResourceManager.GetString("Sync_Error_NotConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się pobrać danych..
        /// </summary>
        public static string Sync_Error_RetrieveData {
            get {
                return ResourceManager.GetString("Sync_Error_RetrieveData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się zapisać danych..
        /// </summary>
        public static string Sync_Error_SaveData {
            get {
                return ResourceManager.GetString("Sync_Error_SaveData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się zapisać dokumentu..
        /// </summary>
        public static string Sync_Error_SavingDoc {
            get {
                return ResourceManager.GetString("Sync_Error_SavingDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się wysłać dokumentów..
        /// </summary>
        public static string Sync_Error_SendDoc {
            get {
                return ResourceManager.GetString("Sync_Error_SendDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Nie udało się odczytać stanu synchronizacji..
        /// </summary>
        public static string Sync_Error_SyncStatus {
            get {
                return ResourceManager.GetString("Sync_Error_SyncStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Rozpoczynanie synchronizacji....
        /// </summary>
        public static string Sync_Initialization {
            get {
                return ResourceManager.GetString("Sync_Initialization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Trwa synchronizacja....
        /// </summary>
        public static string Sync_InProgress {
            get {
                return ResourceManager.GetString("Sync_InProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Synchronizacja.
        /// </summary>
        public static string Sync_Name {
            get {
                return ResourceManager.GetString("Sync_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Synchronizacja jest dostępna po zalogowaniu..
        /// </summary>
        public static string Sync_NotAvailableUnlogged {
            get {
                return ResourceManager.GetString("Sync_NotAvailableUnlogged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Wyszukiwanie programu na komputerze....
        /// </summary>
        public static string Sync_SearchingFin4Family {
            get {
                return ResourceManager.GetString("Sync_SearchingFin4Family", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Wysyłanie danych....
        /// </summary>
        public static string Sync_SendingData {
            get {
                return ResourceManager.GetString("Sync_SendingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Wysyłanie dokumentów: {0} z {1}.
        /// </summary>
        public static string Sync_SendingDoc {
            get {
                return ResourceManager.GetString("Sync_SendingDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu znaków podobnego do Synchronizacja zakończona pomyślnie..
        /// </summary>
        public static string Sync_Successfully {
            get {
                return ResourceManager.GetString("Sync_Successfully", resourceCulture);
            }
        }
    }
}
