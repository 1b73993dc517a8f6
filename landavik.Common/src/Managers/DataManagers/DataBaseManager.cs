/*
 * Prepares the local SQLite data at startup and keeps it in step with the program version.
 * InitData runs on a worker thread: when a family database is selected it applies version upgrades
 * and resets the family-view load flags, records the first usage date if it is still unset, then
 * seeds the dictionary tables through the managers in AFContainer. ChangeDictionaryLanguage passes
 * a language switch on to those same managers, and IsEmptyDb tells whether startup data is
 * missing.
 */
using evsaNor.DataAccess;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ParamRepository = evsaNor.Repository.Repositories.ParamRepository;

namespace landavik.Common.Managers.DataManagers
{
    public class DataBaseManager : IDataBaseManager
    {
        /// <summary>
        /// Reads the shared Global connection on each access, so every query here uses whatever
        /// connection Global holds at that moment.
        /// </summary>
        public SQLite.SQLiteAsyncConnection Connection => Global.landavikConnection;

        /// <summary>
        /// Method checks if the base tables are populated with seed data, 
        /// and checks if the startup data (like initial logged user configuration) is set in the params table.
        /// Uses:
        /// <see cref="SeedData"/> method for default base data
        /// </summary>
        public async Task InitData(IParamManager pManager = null, bool bFillAll = true)
        {
            // The whole sequence runs on a thread-pool thread and the caller awaits it, so the
            // blocking repository calls inside do not run on the calling thread.
            await Task.Run(() =>
            {
                // A supplied manager must be a ParamManager or the cast throws
                // InvalidCastException. The using block disposes it at the end even when the
                // caller passed it in.
                using (var paramRepository = (ParamManager)(pManager ?? new ParamManager()))
                {

                    // Upgrades and flag resets only run when a family database id is set. An empty
                    // Guid skips straight to the first-usage check and seeding.
                    if (paramRepository.CurrentFamilyDbId != Guid.Empty)
                    {
                        UpdateDataDB(paramRepository);
                        // Clearing runs after the upgrade, so the family-view flags are reset on
                        // every start with a selected family database, not only when the version
                        // changes.
                        ClearParam(paramRepository);
                    }

                    //Save first usage date
                    if (paramRepository.GetParamDateTime(ParamRepository.eParam.FirstUsageDate)== new DateTime(1900,1,1))
                        paramRepository.SetParamDateTime(ParamRepository.eParam.FirstUsageDate, DateTime.Now);

                    SeedData(bFillAll);
                }
            });
        }

        /// <summary>
        /// Sets both loaded flags to false and empties their matching date-from strings, for the
        /// normal and the Dev variant alike.
        /// </summary>
        private void ClearParam(IParamManager paramRepository)
        {
            paramRepository.SetParamBool(ParamRepository.eParam.FamilyViewsWasLoaded, false);
            paramRepository.SetParamString(ParamRepository.eParam.FamilyViewDateFrom,"");
            paramRepository.SetParamBool(ParamRepository.eParam.FamilyViewsDevWasLoaded, false);
            paramRepository.SetParamString(ParamRepository.eParam.FamilyViewDateFromDev, "");
        } 

        /// <summary>
        /// Method fills some tables with base data.
        /// If the tables are already populated with data, then the action is not performed.
        /// </summary>
        private void SeedData(bool bFillAll)
        {
            try
            {
                // The UI culture's two-letter code, for example "en", picks which language the
                // seeded names are written in.
                var currLang = LANDAVIKCommon.AppCurrentCulture.TwoLetterISOLanguageName;
                 
                // Account groups are seeded on every call. The other dictionaries follow only when
                // bFillAll is true.
                AFContainer.AccountsGroupManager.SeedData(currLang);

                if (bFillAll)
                {
                    AFContainer.CurrencyManager.SeedData(currLang);
                    AFContainer.AccountManager.SeedData();
                    AFContainer.CategoryManager.SeedData(currLang);
                    AFContainer.ContractorsGroupManager.SeedData(currLang);
                    AFContainer.MarkerManager.SeedData(currLang);
                }               
            }
            catch (Exception ex) { throw ex; }
        }

        #region ChangeDictionaryLanguage
        /// <summary>
        /// The language is read only from the account-group manager; the other dictionaries are not
        /// checked.
        /// </summary>
        public string GetCurrDictionaryLang()
        {
            return AFContainer.AccountsGroupManager.GetCurrDictionaryLang();
        }

        /// <summary>
        /// Seven managers are updated in turn. If one throws, the exception is rethrown and the
        /// managers after it keep their old language.
        /// </summary>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            try
            {
                AFContainer.AccountsGroupManager.ChangeDictionaryLanguage(fromLang, toLang);
                AFContainer.CurrencyManager.ChangeDictionaryLanguage(fromLang, toLang);
                AFContainer.AccountManager.ChangeDictionaryLanguage(fromLang, toLang);
                AFContainer.CategoryManager.ChangeDictionaryLanguage(fromLang, toLang);
                AFContainer.ContractorsGroupManager.ChangeDictionaryLanguage(fromLang, toLang);
                AFContainer.ContractorManager.ChangeDictionaryLanguage(fromLang, toLang);
                AFContainer.MarkerManager.ChangeDictionaryLanguage(fromLang, toLang);
            }
            catch (Exception ex) { throw ex; }
        }
        #endregion
    
        /// <summary>
        /// Returns true if the params table is empty or the first usage date is not set.
        /// </summary>
        public bool IsEmptyDb(Guid? idDB = null)
        {
            var param = AFContainer.ParamManager;

            // Either an empty params table for the given database or an unset first usage date
            // counts as empty, so a table with rows but no recorded first use still returns true.
            return param.IsEmptyTable(idDB) || param.GetParamDateTime(ParamRepository.eParam.FirstUsageDate)==new DateTime(1900, 1, 1);
        }

        #region UpdateDataDB
        public void UpdateDataDB(IParamManager paramManager)
        {
            try
            {
                var actDllVersion = Global.GetDllVersion();
                var lastUpdDBVersion = paramManager.GetParamString(ParamRepository.eParam.ProgramVerName);
                if (string.IsNullOrEmpty(lastUpdDBVersion))
                    lastUpdDBVersion = "1.0.0.0";

                // Each CheckVersion gate compares the stored version against one upgrade step, so
                // a step runs again on any start where the stored version still fails its check.
                if (!Global.CheckVersion("3.0.0.0", lastUpdDBVersion))
                    paramManager.SetParamString(ParamRepository.eParam.LanguageMode, "PLN"); //set default language 

                if (!Global.CheckVersion("3.0.2.0", lastUpdDBVersion))
                {
                    UpdateCategoryColors(); // UpdateVersion "3.0.2.0", update color in categories
                }

                // The stored version is written last, after the upgrade steps. If a step throws,
                // the old version stays and the steps run again next time.
                if (actDllVersion != lastUpdDBVersion)
                {
                    //set last version
                    paramManager.SetParamString(ParamRepository.eParam.ProgramVerName, actDllVersion);
                }
            }
            catch (Exception ex) { throw ex; }
        }

        private void UpdateCategoryColors()
        {
            var rand = new Random();
            // Deleted categories are left out, and the call blocks on Result until the list is
            // loaded.
            var lstCategory= Connection.Table<CategoryEntity>().Where(w => w.ObjectState != ObjectStateEnum.Deleted).ToListAsync().Result;

            foreach (var item in lstCategory)
            {
                if (!item.CatColor.HasValue)
                {
                    // Each channel is drawn with Next(1, 255), so it falls in 1..254; for example
                    // (37, 200, 12) is packed with ToArgb into one int with alpha 255. Categories
                    // that already have a colour keep it.
                    item.CatColor = Color.FromArgb(rand.Next(1, 255), rand.Next(1, 255), rand.Next(1, 255)).ToArgb();
                    Connection.UpdateAsync(item);
                }
            }
        }
        #endregion
    }
}
