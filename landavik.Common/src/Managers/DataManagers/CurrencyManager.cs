/*
 * Manages currencies kept in the SQLite currency repository: model lookups, formatting patterns,
 * seeding, translating long names and exchange rates. GetExchangeRate first derives a rate from
 * the newest stored transaction involving the two currencies. When that yields no non-zero value,
 * it falls back to GetBankExchangeRate. That method refreshes every stored rate from a web rates
 * table through UpdateDbExchangeRate and then divides the two stored rates. SeedData fills an
 * empty table from bundled JSON and chooses the primary currency from the UI language via
 * Lang2Currency. It marks that currency with Order 1 and saves its code as the PRIMARY_CURRENCY
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using landavik.Common.Logging;
using landavik.Common.Models;
using landavik.Common.Resources;
using evsaNor.Repository;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories;
using evsaNor.Repository.Repositories.CurrencyRepository;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace landavik.Common.Managers.DataManagers
{
    public class CurrencyManager : CurrencySqlLiteRepository, ICurrencyManager, ISqlDataManager<Currency, CurrencyEntity>
    {
        public CurrencyManager()
            {
            }
     
        /// <summary>
        /// Creates Model for given Entity.
        /// </summary>
        /// <returns>The model from entity.</returns>
        /// <param name="entity">Entity.</param>
        public Currency CreateModelFromEntity(CurrencyEntity entity)
        {
            return new Currency(entity);
        }

        /// <summary>
        /// Return Group Model for given Id.
        /// </summary>
        /// <returns>The model by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public Currency GetModelById(Guid id)
        {
            // A missing id gives null instead of a model.
            var CurrencyEntity = GetEntityById(id);
            if (CurrencyEntity == null)
                return null;
            return CreateModelFromEntity(CurrencyEntity);
        }


        /// <summary>
        /// Gets the primary currency.
        /// </summary>
        /// <returns>The primary currency.</returns>
        public Currency GetPrimaryCurrency()
        {
            // The primary entity is wrapped directly, with no null check in between.
            return CreateModelFromEntity(GetPrimaryCurrencyEntity());
        }

        /// <summary>
        /// Gets List for Models collection
        /// </summary>
        /// <returns>List of models.</returns>
        /// <param name="activeOnly">If set to <c>true</c> active only.</param>
        /// <param name="CheckFilter">Check filter.</param>
        public List<Currency> GetModelEntities(bool activeOnly, Func<CurrencyEntity, bool> CheckFilter = null)
        {
            var List = new List<Currency>();

            // The filter is applied to entities, and null models are skipped, as in the other data
            // managers.
            var EntityList = GetEntities(activeOnly);
            foreach (var Entity in EntityList)
            {
                if (CheckFilter == null || CheckFilter(Entity))
                {
                    var model = CreateModelFromEntity(Entity);
                    if (model != null)
                        List.Add(model);
                }
            }

            return List;
        }

        /// <summary>
        /// Builds a format string from the culture's currency pattern. For example, with "en-US"
        /// the number text is "1.22" and the currency text is "$1.22", so the result is "${0:N2}".
        /// An invalid langid makes the CultureInfo constructor throw.
        /// </summary>
        public string GetCurrencyFormat(string langid)
        {
            var culture = new System.Globalization.CultureInfo(langid);
            var numberText = (1.22m).ToString("N", culture);
            var currencyText = (1.22m).ToString("C", culture);
            return currencyText.Replace(numberText, "{0:N2}");
        }

        public async Task<decimal> GetExchangeRate(Guid currencyId1, Guid currencyId2)
        {
            var ret = 0.0m;

            // Only one side being primary picks the other as the target. If both ids are primary,
            // the second assignment wins, but the two ids are equal anyway.
            var pc = GetPrimaryCurrencyEntity().Id;
            Guid targetId = Guid.Empty;
            if (currencyId1 == pc)
            {
                targetId = currencyId2;
            }
            if (currencyId2 == pc)
            {
                targetId = currencyId1;
            }

            TransactionEntity TransEntCur;
            if (targetId != Guid.Empty)
            {
                // Cross-joins transactions with accounts and keeps the newest transaction on any
                // account in the target currency. On the side that touches that account, both the
                // primary amount and the currency amount must be non-zero.
                TransEntCur = (

                                    from t in GetEntityList<TransactionEntity>()
                                    from a in GetEntityList<AccountEntity>()

                                    where ((a.CurrencyId == targetId) && (((t.IdAccountHas == a.Id) && (t.AmountHas.GetValueOrDefault() != 0) && (t.AmountCurrencyHas.GetValueOrDefault() != 0)) || ((t.IdAccountOwed == a.Id) && (t.AmountOwed.GetValueOrDefault() != 0) && (t.AmountCurrencyOwed.GetValueOrDefault() != 0))))
                                    orderby t.Date descending

                                    select t

                                    ).FirstOrDefault();
            }
            else
            {
                // Neither side is primary. Takes the newest transfer transaction between an
                // account in each currency, in either direction.
                TransEntCur = (

                                    from t in GetEntityList<TransactionEntity>()
                                    from a1 in GetEntityList<AccountEntity>()
                                    from a2 in GetEntityList<AccountEntity>()
                                    where ((a1.CurrencyId == currencyId1) && (a2.CurrencyId == currencyId2) && (((t.Operation == (int)OperationType.Transfer) && (t.IdAccountHas == a1.Id) && (t.IdAccountOwed == a2.Id)) || ((t.Operation == (int)OperationType.Transfer) && (t.IdAccountOwed == a1.Id) && (t.IdAccountHas == a2.Id))))
                                    orderby t.Date descending

                                    select t

                                    ).FirstOrDefault();
            }

            if (TransEntCur != null)
            {
                // The Has pair is tried first whichever side matched in the query. For example,
                // AmountHas 400 and AmountCurrencyHas 100 give 4. If currencyId2 is primary, the
                // step below turns that into 0.25.
                if ((TransEntCur.AmountHas.GetValueOrDefault() != 0) && (TransEntCur.AmountCurrencyHas.GetValueOrDefault() != 0))
                {
                    ret = TransEntCur.AmountHas.Value / TransEntCur.AmountCurrencyHas.Value;
                }
                else if ((TransEntCur.AmountOwed.GetValueOrDefault() != 0) && (TransEntCur.AmountCurrencyOwed.GetValueOrDefault() != 0))
                {
                    ret = TransEntCur.AmountOwed.Value / TransEntCur.AmountCurrencyOwed.Value;
                }
                // The bank table gives currencyId1 per unit of currencyId2, so the primary-second
                // direction takes the reciprocal.
                if ((ret != 0) && (currencyId2 == pc) && (currencyId1 != pc))
                {
                    ret = 1 / ret;
                }
            }
            // No transaction, or amounts that produced zero, hand the work to the bank table.
            if (ret == 0)
            {
                ret = await GetBankExchangeRate(currencyId1, currencyId2);
            }

            return ret;
        }

        public async Task<decimal> GetBankExchangeRate(Guid currencyId1, Guid currencyId2)
        {
            var ret = 0.0m;
            // The stored rates are used only after a successful refresh. A failed download returns
            // 0.
            if (await UpdateDbExchangeRate())
            {
                // A missing record or a zero rate counts as 1. For example, cur1Rate 4 and
                // cur2Rate 1 give 1 / 4 = 0.25.
                var cur1Rate = GetEntityById(currencyId1)?.ExchangeRate ?? 0.0m;
                if (cur1Rate == 0.0m) cur1Rate = 1.0m; //current currency pln
                var cur2Rate = GetEntityById(currencyId2)?.ExchangeRate ?? 0.0m;
                if (cur2Rate == 0.0m) cur2Rate = 1.0m; //current currency pln
                ret = cur2Rate / cur1Rate;
            }

            return ret;

        }


        public async Task<bool> UpdateDbExchangeRate()
        {
            bool ret = false;
            // The client is disposed after the try block on both the success and the error paths.
            var client = new WebClient();
            try
            {
                var address = "https://api.nbp.pl";
                // An environment variable can replace the default base address. A trailing slash
                // is trimmed so the path below joins cleanly.
                var setting = Environment.GetEnvironmentVariable("LANDAVIK_NBPAPI");
                if (!string.IsNullOrEmpty(setting))
                    address = setting.TrimEnd('/');
                var responseText = client.DownloadString(address + "/api/exchangerates/tables/a/?format=json");
                if (!string.IsNullOrEmpty(responseText))
                {
                    // The response is an array holding one table, so stripping the outer brackets
                    // lets it parse as a single object.
                    responseText = responseText.TrimStart('[').TrimEnd(']');
                    var json = JObject.Parse(responseText);
                    if (json != null && json["rates"].Count() > 0)
                    {
                        var currencyTable = GetEntityList<CurrencyEntity>();
                        foreach (var rate in json["rates"])
                        {
                            var code = rate["code"].Value<string>();
                            // Rates are matched to stored currencies by code against Name. Codes
                            // with no stored currency are ignored, and currencies missing from the
                            // table keep their old rate.
                            var record = currencyTable.FirstOrDefault(x => x.Name == code);
                            if (record != null)
                            {
                                record.ExchangeRate = rate["mid"].Value<decimal>();
                                record.ExchangeRateDate = DateTime.Now;
                                await Connection.UpdateAsync(record);
                            }
                        }

                        // Success means the table had rates, even if none of them matched a stored
                        // currency.
                        ret = true;
                    }
                    else
                    {
                        var msg = CommonResources.Error_DownloadingData + Environment.NewLine + CommonResources.Error_NBP + Environment.NewLine + responseText;
                        LogManager.LogError(msg, "UpdateDbExchangeRate", msg, "");
                    }
                }
                else
                {
                    var msg = CommonResources.Error_DownloadingData + Environment.NewLine + CommonResources.Error_NBP + Environment.NewLine + responseText;
                    LogManager.LogError(msg, "UpdateDbExchangeRate", msg, "");
                }
            }
            catch (WebException ex)
            {
                LogErrorManager.LogError(ex, "UpdateDbExchangeRate", CommonResources.Error_DownloadingData);
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "UpdateDbExchangeRate", CommonResources.Error_DownloadingData);
            }
            client.Dispose();

            return ret;
        }

        /// <summary>
        /// Seeds the data.
        /// </summary>
        public void SeedData(string currLang)
        {
            // Seeds only an empty table, counting inactive rows as well.
            if (GetEntities(false).Any())
                return;

            // Only the two-letter language part is used, so "pl-PL" becomes "pl". A value shorter
            // than two characters makes Substring throw.
            currLang = currLang.Substring(0, 2);
            string currencyLang = Lang2Currency(currLang);

            var CurrencySeedData = JsonConvert.DeserializeObject<List<CurrencyDb>>(CurrencyDb.InitData);

            Guid FamilyDbId = GetCurrentFamilyDb();
            foreach (var Currency in CurrencySeedData)
            {
                Currency.Id = Guid.NewGuid();
                Currency.FamilyDB = FamilyDbId;
                Currency.Active = true;
                Currency.Created = new DateTime(2000, 1, 1);
                Currency.CreatedBy = "System";
                Currency.Updated = new DateTime(2000, 1, 1);
                Currency.UpdatedBy = "System";
                Currency.RecordDeleted = false;
                var CurrencyEntity = ToMobileConvert(Currency);
                CurrencyEntity.NameLong = Currency.GetLangNameLong(currLang, true);
                // The seed currency whose code equals the language's currency gets Order 1. For an
                // unknown language the code is empty, so no currency is marked.
                if (CurrencyEntity.Name == currencyLang)
                {
                    CurrencyEntity.Order = 1;
                } 
                AddSync(CurrencyEntity);
            }

            IParamManager paramManager = AFContainer.ParamManager;
            // The primary-currency parameter is saved only when the language mapped to a code.
            if (!String.IsNullOrEmpty(currencyLang))
            {
                paramManager.SetParamString(evsaNor.Repository.Repositories.ParamRepository.eParam.PRIMARY_CURRENCY, currencyLang);
            }

        }

        public string Lang2Currency(string lang)
        {
            string ret = string.Empty;

            // Maps a two-letter language to a currency code. For example, "de", "es" and "pt" all
            // give "EUR", and any other language gives an empty string.
            switch (lang)
            {
                case "pl":
                    ret = "PLN";
                    break;
                case "en":
                    // For English, the region of the app's current culture decides between GBP and
                    // USD.
                    ret = (new System.Globalization.RegionInfo(LANDAVIKCommon.AppCurrentCulture.LCID).ISOCurrencySymbol == "GBP" ? "GBP" : "USD");
                    break;
                case "de":
                    ret = "EUR";
                    break;
                case "es":
                    ret = "EUR";
                    break;
                case "pt":
                    ret = "EUR";
                    break;
                case "ru":
                    ret = "RUB";
                    break;
                case "zh":
                    ret = "CNY";
                    break;
                case "ar":
                    ret = "EGP";
                    break;
                default:
                    break;
            }
            return ret;
        }
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            var seedCurrencies = JsonConvert.DeserializeObject<List<CurrencyDb>>(CurrencyDb.InitData);
            if (seedCurrencies == null || seedCurrencies.Count() == 0)
                return;

            foreach (var row in GetEntities(false))
            {
                // Rows are matched by their long name in fromLang. Anything edited away from the
                // seed text is left alone, and a blank translation leaves the row as it is.
                var seedCurrency = seedCurrencies.FirstOrDefault(x => x.GetLangNameLong(fromLang, false) == row.NameLong);
                if (seedCurrency != null)
                {
                    var name = seedCurrency.GetLangNameLong(toLang, false);
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        row.NameLong = name;
                        UpdateSync(row);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        SQLiteAsyncConnection ISqlDataManager<Currency, CurrencyEntity>.Connection
        {
            get
            {
                // Exposes the repository's inherited connection through the data-manager
                // interface.
                return Connection;
            }
        }
    }
}
