/*
 * Contract for reading and writing the program's settings; each setting is keyed by an eParam
 * value and read or written through a typed Get/Set pair for string, int, bool, DateTime or Guid.
 * It also holds the current FamilyDb selection and the list of them. It exposes the signed-in
 * user's login, name and Ids, and has calls to check, read or clear user data and to reset
 * settings. eParam gives each setting its number, and eParamType names three kinds.
 */
using System;
using evsaNor.Repository.Types;
using System.Collections.Generic;

namespace evsaNor.Repository.Repositories.ParamRepository
{
    public interface IParamRepository
    {
        /// <summary>
        /// Each Get has a Set of the same type, and the interface ties no type to an eParam value,
        /// so the caller must use the pair that matches how that setting is stored.
        /// </summary>
        string GetParamString(eParam param);

        int GetParamInt(eParam param);

        bool GetParamBool(eParam param);

        DateTime GetParamDateTime(eParam param);

        Guid GetParamGuid(eParam param);

        void SetParamString(eParam param, string value);

        void SetParamInt(eParam param, int value);

        void SetParamBool(eParam param, bool value);

        void SetParamDateTime(eParam param, DateTime value);

        void SetParamGuid(eParam param, Guid value);

        /// <summary>
        /// The current FamilyDb and the list are read and replaced as FamilyDbInfo values, while
        /// CurrentFamilyDbId below gives a Guid on its own.
        /// </summary>
        FamilyDbInfo GetCurrentFamilyDb();

        List<FamilyDbInfo> GetCurrentFamilyDbList();

        void SetCurrentFamilyDbList(List<FamilyDbInfo> familyDbInfo);

        void SetCurrentFamilyDb(FamilyDbInfo familyDbInfo);

        //getters
        string CurrentUserLogin { get; }

        string CurrentUserName { get; }

        Guid CurrentUserId { get; }

        Guid CurrentFamilyDbId { get; }

        bool IsActiveLogin();

        string[] GetUserData();

        void ClearUserData();

        void ResetParam();

        /// <summary>
        /// idDB may be left out, and null is then passed.
        /// </summary>
        bool IsEmptyTable(Guid? idDB = null);
    }

    /// <summary>
    /// A setting's number is what the aliases below share, so an existing value must not be
    /// renumbered; the run goes 1 to 37, skips 38, goes on 39 to 47, then jumps to 1000.
    /// </summary>
    public enum eParam
    {
        eLastVerUpdateInfo = 1,
        eContractorVisible = 2,
        ePlanVisible = 3,
        ePrimaryCurrency = 4,
        eLocalizationEnable = 5,
        eSynchronizationWithPcEnabled = 6,
        eSynchronizationWithApiEnabled = 7,
        eRunSyncWithApiOnStart = 8,
        eRunSyncWithApiOnClose = 9,
        eSynchronizationInProgress = 10,
        eStartSynchronizationDateDesktop = 11,
        eLastSynchronizationDateDesktop = 12,
        eStartSynchronizationDateApi = 13,
        eLastSynchronizationDateApi = 14,
        ePictureOperation = 15,
        eParamIdPrzychodZnacznik = 16,
        eParamIdWydatkiZnacznik = 17,
        eReportType = 18,
        eReportGroup = 19,
        eLastUpdateFamilyDb = 20,
        eCurrentFamilyDb = 21,
        eCurrentFamilyDbList = 22,
        eLogin = 23,
        ePass = 24,
        eLastToken = 25,
        eB2bUserId = 26,
        eCreateDbDate = 27,
        ePeriodData = 28,
        eStartForm = 29,
        eTsize = 30,
        eFilterData = 31,
        eDbVer = 32,
        eTheme = 33,
        eColorsLight = 34,
        eColorsDark = 35,
        eTsort = 36,
        eAppLanguage = 37,
        eLanguageMode = 39,
        eAccountingModule = 40,
        eFamilyViewsWasLoaded = 41,
        eFamilyViewDateFrom = 42,
        eFamilyViewsDevWasLoaded = 43,
        eFamilyViewDateFromDev = 44,
        eTransactionShowNominal = 45,
        eTransactionShowCategories = 46,
        eNewSynchAvailable = 47,

        /// <summary>
        /// Set at 1000, apart from the run that ends at 47; a new setting added to the run must not
        /// take this number.
        /// </summary>
        eCtxHelpAccountPage = 1000,

        // Other names the code uses for the values above (same number, same stored setting).
        PDB_AppVersion = eLastVerUpdateInfo,
        /// <summary>
        /// ContractorVisible through familyDbVisible all equal 2, the number of eContractorVisible,
        /// so setting any one of the six sets them all.
        /// </summary>
        ContractorVisible = eContractorVisible,
        ContractorAvailable = eContractorVisible,
        ContractorInEvents = eContractorVisible,
        ContractorsEnabled = eContractorVisible,
        TransactionContractorEnable = eContractorVisible,
        familyDbVisible = eContractorVisible,
        /// <summary>
        /// The four plan names equal 3, so PlanningEnabled and TransactionPlan read the same stored
        /// value as ePlanVisible.
        /// </summary>
        PlanVisible = ePlanVisible,
        planVisible = ePlanVisible,
        PlanningEnabled = ePlanVisible,
        TransactionPlan = ePlanVisible,
        PrimaryCurrency = ePrimaryCurrency,
        PRIMARY_CURRENCY = ePrimaryCurrency,
        currencyCode = ePrimaryCurrency,
        AllowedLocalization = eLocalizationEnable,
        TransactionLocalizationEnable = eLocalizationEnable,
        SynchronizationWithPcEnabled = eSynchronizationWithPcEnabled,
        SyncComputer = eSynchronizationWithPcEnabled,
        SynchronizationWithApiEnabled = eSynchronizationWithApiEnabled,
        SyncCloud = eSynchronizationWithApiEnabled,
        RunSyncWithApiOnStart = eRunSyncWithApiOnStart,
        autoSyncEnabled = eRunSyncWithApiOnStart,
        RunSyncWithApiOnClose = eRunSyncWithApiOnClose,
        autoSyncSleep = eRunSyncWithApiOnClose,
        Synchronization_InProgress = eSynchronizationInProgress,
        autoSyncInProgress = eSynchronizationInProgress,
        Synchronization_Start = eStartSynchronizationDateDesktop,
        Synchronization_Last = eLastSynchronizationDateDesktop,
        LastSynchronizationPcDate = eLastSynchronizationDateDesktop,
        SynchronizationApi_Start = eStartSynchronizationDateApi,
        SynchronizationApi_Last = eLastSynchronizationDateApi,
        LastSynchronizationApiDate = eLastSynchronizationDateApi,
        /// <summary>
        /// PDB_LastSynchronized, LastSynchronizationApiDate and SynchronizationApi_Last all equal
        /// 14, the API last-sync date, not 12, the desktop one.
        /// </summary>
        PDB_LastSynchronized = eLastSynchronizationDateApi,
        IsBackUpnEnable = ePictureOperation,
        markerIncomesVisible = eParamIdPrzychodZnacznik,
        markerSpendsVisible = eParamIdWydatkiZnacznik,
        MakietaRaportTyp = eReportType,
        MakietaRaportGrupowanie = eReportGroup,
        ApiLastUpdate = eLastUpdateFamilyDb,
        FamilyDbId = eCurrentFamilyDb,
        /// <summary>
        /// ApiCurrentUserId, IdUser and UserId all equal 26, the same setting as eB2bUserId.
        /// </summary>
        ApiCurrentUserId = eB2bUserId,
        IdUser = eB2bUserId,
        UserId = eB2bUserId,
        FirstUsageDate = eCreateDbDate,
        /// <summary>
        /// exportPeriod and FilterPeriodSelected both equal 28, so one stored period serves both
        /// names.
        /// </summary>
        exportPeriod = ePeriodData,
        FilterPeriodSelected = ePeriodData,
        PDB_ViewToShow = eStartForm,
        TRANSACTION_SIZE = eTsize,
        TRANSACTION_SORT = eTsort,
        ProgramVerName = eDbVer,
        Theme = eTheme,
        DesiredTheme = eTheme,
        ColorsLight = eColorsLight,
        LightTheme = eColorsLight,
        ColorsDark = eColorsDark,
        /// <summary>
        /// The three language names equal 37, while LanguageMode is a separate setting at 39.
        /// </summary>
        appLanguage = eAppLanguage,
        ApplicationLanguage = eAppLanguage,
        LanguageAndRegion = eAppLanguage,
        LanguageMode = eLanguageMode,
        KorzystajZModułuKsięgowość = eAccountingModule,
        FamilyViewsWasLoaded = eFamilyViewsWasLoaded,
        FamilyViewDateFrom = eFamilyViewDateFrom,
        FamilyViewsDevWasLoaded = eFamilyViewsDevWasLoaded,
        FamilyViewDateFromDev = eFamilyViewDateFromDev,
        TRANSACTION_SHOW_NOMINAL = eTransactionShowNominal,
        TRANSACTION_SHOW_CATEGORIES = eTransactionShowCategories,
        newSynchAvailable = eNewSynchAvailable,
    }

    /// <summary>
    /// No explicit numbers are given, so eGlobal is 0, eUser 1 and eDb 2; inserting a member before
    /// eDb would shift the numbers after it.
    /// </summary>
    public enum eParamType
    {
        eGlobal,
        eUser,
        eDb
    }
}
