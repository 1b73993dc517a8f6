/*
 * Reads transactions of the current family database from the local SQLite connection, blocking on
 * each async query until it finishes. GetTransactionsByView builds raw SQL: GetSqlWhere and the
 * date, decimal, amount and substring helpers produce the WHERE clause, and joins add account,
 * category, contractor and currency names. Each returned row then gets the view settings and its
 * markers, and the marker filter is applied in memory. The other methods suggest an account for a
 * new operation, find the first or last transaction year, total amounts over a period, and check
 * whether any transaction exists.
 */
using landavik.Common.Logging;
using landavik.Common.Models;
using landavik.Common.Tools;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Sync.ConstantValues;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace landavik.Common.Managers.DataManagers
{
    public class TransactionManager : TransactionsSqlLiteRepository, ITransactionManager
    {
        /// <summary>
        /// Row shape for the GetSum aggregate; the property names match the SQL aliases SumMA and
        /// SumWN, which lets the query map onto it.
        /// </summary>
        private class SumData
        {
            public decimal SumMA { get; set; }
            public decimal SumWN { get; set; }
        }

        public TransactionManager() : base() { }

        /// <summary>
        /// Uses the most recently created non-deleted transaction of the same operation type in the
        /// current family database. When there is none, it uses the earliest created active
        /// account, or null if there is no such account either.
        /// </summary>
        public Guid? FindSuggestedAccountId(OperationType oper)
        {
            var fdb = GetCurrentFamilyDb();

            var taskT = Connection.Table<TransactionEntity>().Where(w => w.Operation == (int)oper && w.ObjectState != ObjectState.Deleted && w.FamilyDb == fdb).OrderByDescending(o => o.Created).FirstOrDefaultAsync();
            // Blocks the calling thread until the async query completes so the method can return
            // synchronously.
            taskT.Wait();
            var t = taskT.Result;
            if (t != null)
            {
                // Transfer and any other type match no case, so null is returned without falling
                // back to an account.
                switch (oper)
                {
                    case OperationType.Revenue:
                        {
                            return t.IdAccountHas;
                        }
                    case OperationType.Expense:
                        {
                            return t.IdAccountOwed;
                        }
                }
            }
            else
            {
                var taskA = Connection.Table<AccountEntity>().Where(w => w.Active == 1 && w.ObjectState != ObjectState.Deleted && w.FamilyDb == fdb).OrderBy(o => o.Created).FirstOrDefaultAsync();
                taskA.Wait();
                var a = taskA.Result;
                if (a != null)
                {
                    return a.Id;
                }
            }

            return null;
        }

        /// <summary>
        /// tsort chooses the ordering: a negative value adds no ORDER BY, 0 sorts by TR_DATA
        /// descending, and a positive value sorts ascending. For example, tsort = 1 appends only "
        /// ORDER BY TR_DATA".
        /// </summary>
        public List<Transaction> GetTransactionsByView(bool contractorVisible, bool planVisible, string primaryCurrencyCode, int tsize, int tsort, GetTransactionsCriteria criteria)
        {
            try
            {
                var sqlwhere = this.GetSqlWhere(criteria);

                // {0} is the expense operation code, so expenses take their currency from the
                // debited account (KontoWN) and all other types from the credited account
                // (KontoMA). GetSqlWhere filters on aliases and joined columns such as
                // AccountHasName and KT_NAZWA, so its clause fits only this SELECT.
                var sql = string.Format(@"SELECT Transakcja.*,
		                        KontoMA.KNT_NAZWA AS AccountHasName,
		                        KontoGrupaMA.KOG_NAZWA AS AccountHasGroupName,
		                        KontoWN.KNT_NAZWA AS AccountOwedName,
		                        KontoGrupaWN.KOG_NAZWA AS AccountOwedGroupName,
		                        KT_NAZWA AS CategoryName,
		                        KT_KOLOR AS CategoryColor,
		                        PKT_NAZWA AS SubCategoryName,
		                        PKT_KOLOR AS SubCategoryColor,
		                        KNH_NAZWA AS ContractorName,
		                        KNG_NAZWA AS ContractorGroupName,
		                        WAL_KOD AS CurrencyCode,
		                        WAL_LANGID AS CurrencyLangId
                        FROM Transakcja LEFT JOIN 
		                        Konto KontoMA ON KontoMA.ID_KONTO = TR_ID_KONTO_MA LEFT JOIN
		                        KontoGrupa KontoGrupaMA ON KontoGrupaMA.ID_KONTO_GRUPA = KontoMA.KNT_ID_GRUPA LEFT JOIN
		                        Konto KontoWN ON KontoWN.ID_KONTO = TR_ID_KONTO_WN LEFT JOIN
		                        KontoGrupa KontoGrupaWN ON KontoGrupaWN.ID_KONTO_GRUPA = KontoWN.KNT_ID_GRUPA LEFT JOIN
		                        Podkateg ON ID_PODKATEG = TR_ID_PODKATEG LEFT JOIN
		                        Kateg ON ID_KATEG = PKT_ID_KATEG LEFT JOIN
		                        Kontrahent ON ID_KONTRAHENT = TR_ID_KONTRAHENT LEFT JOIN
		                        KontrahentGrupa ON ID_KONTR_GRUPA = KNH_ID_GRUPA LEFT JOIN
                                Waluta ON ID_WALUTA = (CASE WHEN TR_OPERACJA = {0} THEN KontoWN.KNT_ID_WALUTA ELSE KontoMA.KNT_ID_WALUTA END)
                        WHERE {1}", ((int)OperationType.Expense).ToString(), sqlwhere);

                if (tsort >= 0)
                {
                    sql += " ORDER BY TR_DATA";
                    if (tsort == 0)
                    {
                        // sort DESC
                        sql += " DESC";
                    }
                }

                var task = this.Connection.QueryAsync<Transaction>(sql);
                task.Wait();

                var lst = task.Result;
                foreach (var trans in lst)
                {
                    trans.ContractorVisibleParam = contractorVisible;
                    trans.PlanVisibleParam = planVisible;
                    trans.PrimaryCurrencyCode = primaryCurrencyCode;
                    // Runs one marker query per row. GetMarkers returns null for types other than
                    // revenue and expense, and GetMarkerNameList turns that into an empty string.
                    trans.MarkerList = this.GetMarkers(trans.Id, trans.Operation);
                    trans.MarkerNameList = this.GetMarkerNameList(trans.MarkerList);
                    trans.Tsize = tsize;
                    trans.Level = TreeLevel.Second;
                }


                // The marker filter runs after the rows are fetched and enriched, so rows it
                // rejects have already cost their marker queries.
                return lst.Where(w => this.TransactionFilter(criteria, w)).ToList();
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "TransactionManager", "GetTransactionsByView");
                // Logs with the class and method names, then rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Returns the year of the earliest transaction by TR_DATA when bFirst is true and of the
        /// latest otherwise. It returns 0 when no row comes back or the query fails. This query has
        /// no family database or ObjectState condition.
        /// </summary>
        public int GetTransYear(bool bFirst)
        {
            int iret = 0;

            try
            {
                string sql = "select * from Transakcja order by TR_DATA";

                if (!bFirst)
                    sql += " desc";

                // The limit must come after the optional desc; for bFirst false the text becomes
                // "select * from Transakcja order by TR_DATA desc limit 1".
                sql += " limit 1";

                var task = this.Connection.QueryAsync<Transaction>(sql);
                task.Wait();

                var lst = task.Result;
                if (lst != null && lst.Count > 0)
                {
                    iret = lst[0].Date.Year;
                }
             }
            catch
            {
            }

            return iret;    
        }

        /// <summary>
        /// Returns {sum of TR_KWOTA_MA, sum of TR_KWOTA_WN} over non-transfer, non-deleted
        /// transactions of the current family database within the period. It stays {0, 0} when the
        /// query fails or does not return exactly one row.
        /// </summary>
        public decimal[] GetSum(PeriodData period)
        {
            decimal[] result = new decimal[2] {0, 0 };
            try
            {
                var sql = string.Format("SELECT SUM(TR_KWOTA_MA) AS SumMA, SUM(TR_KWOTA_WN) AS SumWN FROM Transakcja WHERE TR_OPERACJA <> {0} AND ObjectState <> {1} AND FAMILY_DB = '{2}' ", 
                                        (int)OperationType.Transfer, (int)ObjectState.Deleted, base.GetCurrentFamilyDb());

                // DateTime.MinValue and DateTime.MaxValue mean an open bound, so no condition is
                // added for that side.
                if (period.DateFrom != DateTime.MinValue)
                    sql += string.Format(" AND datetime(TR_DATA) >= {0}", GetSqlDate(period.DateFrom));

                if (period.DateTo != DateTime.MaxValue)
                    sql += string.Format(" AND datetime(TR_DATA) <= {0}", GetSqlDate(period.DateTo));

                var task = Connection.QueryAsync<SumData>(sql);
                task.Wait();

                var dt = task.Result;
                if (dt != null && dt.Count == 1)
                {
                    result[0] = dt[0].SumMA;
                    result[1] = dt[0].SumWN;
                }


            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "TransactionManager", "GetSum");
            }

            return result;
        }

        /// <summary>
        /// Always starts from ObjectState = 1 and the current family database, then appends one AND
        /// condition per criterion that is set. Ids are written as quoted GUID strings. FilterInfo
        /// is dereferenced without a null check, so it must be set.
        /// </summary>
        private string GetSqlWhere(GetTransactionsCriteria criteria)
        {
            var sqlwhere = string.Format("Transakcja.ObjectState = 1 AND Transakcja.FAMILY_DB = '{0}'", base.GetCurrentFamilyDb());
            if (criteria.AccountId != null)
            {
                sqlwhere += string.Format(" AND (TR_ID_KONTO_MA = '{0}' OR TR_ID_KONTO_WN = '{0}')", criteria.AccountId.ToString());
            }
            if (criteria.SubCategoryId != null)
            {
                sqlwhere += string.Format(" AND TR_ID_PODKATEG = '{0}'", criteria.SubCategoryId.ToString());
            }
            if (criteria.ContractorId != null)
            {
                sqlwhere += string.Format(" AND TR_ID_KONTRAHENT = '{0}'", criteria.ContractorId.ToString());
            }
            if (criteria.DateFrom != DateTime.MinValue)
            {
                sqlwhere += string.Format(" AND datetime(TR_DATA) >= {0}", GetSqlDate(criteria.DateFrom));
            }
            if (criteria.DateTo != DateTime.MaxValue)
            {
                sqlwhere += string.Format(" AND datetime(TR_DATA) <= {0}", GetSqlDate(criteria.DateTo));
            }

            // Amount bounds compare against GetSqlAmount, which picks the amount column that
            // matches the operation type.
            if (criteria.FilterInfo.AmountFrom != null)
            {
                sqlwhere += string.Format(" AND {0} >= {1}", GetSqlAmount(), GetSqlDecimal(criteria.FilterInfo.AmountFrom.Value));
            }
            if (criteria.FilterInfo.AmountTo != null)
            {
                sqlwhere += string.Format(" AND {0} <= {1}", GetSqlAmount(), GetSqlDecimal(criteria.FilterInfo.AmountTo.Value));
            }
            if (!string.IsNullOrEmpty(criteria.FilterInfo.CategoryName))
            {
                sqlwhere += " AND " + GetSqlInStr("KT_NAZWA", criteria.FilterInfo.CategoryName);
            }
            if (!string.IsNullOrEmpty(criteria.FilterInfo.SubCategoryName))
            {
                sqlwhere += " AND " + GetSqlInStr("PKT_NAZWA", criteria.FilterInfo.SubCategoryName);
            }
            if (!string.IsNullOrEmpty(criteria.FilterInfo.ContractorName))
            {
                sqlwhere += " AND " + GetSqlInStr("KNH_NAZWA", criteria.FilterInfo.ContractorName);
            }
            if (!string.IsNullOrEmpty(criteria.FilterInfo.AccountName))
            {
                sqlwhere += string.Format(" AND ({0} OR {1})", GetSqlInStr("AccountHasName", criteria.FilterInfo.AccountName), GetSqlInStr("AccountOwedName", criteria.FilterInfo.AccountName));
            }
            if (!string.IsNullOrEmpty(criteria.FilterInfo.Comments))
            {
                sqlwhere += " AND " + GetSqlInStr("TR_UWAGI", criteria.FilterInfo.Comments);
            }
            // With both or neither plan flag set, no condition is added; with one set, TR_PLAN is
            // restricted. For example, IsPlan true and IsExecuted false appends " AND TR_PLAN =
            // 1".
            if ((!(criteria.FilterInfo.IsPlan && criteria.FilterInfo.IsExecuted)))
            {
                if (criteria.FilterInfo.IsPlan)
                {
                    sqlwhere += " AND TR_PLAN = 1";
                }
                if (criteria.FilterInfo.IsExecuted)
                {
                    sqlwhere += " AND TR_PLAN = 0";
                }
            }
            // If all three type flags are set, nothing is added. Otherwise the selected types are
            // joined with OR; for example, incomes plus transfers gives " AND (TR_OPERACJA =
            // Revenue code OR TR_OPERACJA = Transfer code)".
            if ((!(criteria.FilterInfo.IsIncomes && criteria.FilterInfo.IsExpences && criteria.FilterInfo.IsTransactions)))
            {
                var sqloper = string.Empty;
                if (criteria.FilterInfo.IsIncomes)
                {
                    sqloper = string.Format("TR_OPERACJA = {0}", ((int)OperationType.Revenue));
                }
                if (criteria.FilterInfo.IsExpences)
                {
                    if (!string.IsNullOrEmpty(sqloper))
                    {
                        sqloper += " OR ";
                    }
                    sqloper += string.Format("TR_OPERACJA = {0}", ((int)OperationType.Expense));
                }
                if (criteria.FilterInfo.IsTransactions)
                {
                    if (!string.IsNullOrEmpty(sqloper))
                    {
                        sqloper += " OR ";
                    }
                    sqloper += string.Format("TR_OPERACJA = {0}", ((int)OperationType.Transfer));
                }

                // With no type selected, FALSE makes the clause match no row instead of leaving
                // empty parentheses.
                if (string.IsNullOrEmpty(sqloper))
                    sqloper = "FALSE";

                sqlwhere += string.Format(" AND ({0})", sqloper);
            }

            return sqlwhere;
        }
        /// <summary>
        /// Case-insensitive substring test using INSTR over UPPER of the column and the value. A
        /// null value becomes empty, and single quotes are doubled so the literal stays closed: the
        /// value a'b becomes UPPER('a''b').
        /// </summary>
        private static string GetSqlInStr(string sCol, string value)
        {
            return string.Format("INSTR(UPPER({0}), UPPER('{1}')) > 0", sCol, (value ?? string.Empty).Replace("'", "''"));
        }
        /// <summary>
        /// Builds datetime('yyyy-MM-dd HH:mm:ss.fff') from zero-padded numeric parts, so culture
        /// settings do not change the text. Callers compare it against datetime(TR_DATA), so both
        /// sides use the same normalized form.
        /// </summary>
        private static string GetSqlDate(DateTime date)
        {
            string sDate = "datetime('" + date.Year.ToString("0000") + "-" + date.Month.ToString("00") + "-" + date.Day.ToString("00") + " ";
            sDate += (date.Hour.ToString("00") + ":" + date.Minute.ToString("00") + ":" + date.Second.ToString("00") + "." + date.Millisecond.ToString("000") + "')");
            return sDate;

        }
        /// <summary>
        /// Example: a culture that writes twelve and a half as 12,5 yields 12.5, while text that
        /// already uses a dot is unchanged.
        /// </summary>
        private static string GetSqlDecimal(decimal d)
        {
            // Zawsze parametry w SQL Lite musza miec kropke zamiast przecinka
            return d.ToString().Replace(",", ".");
        }
        /// <summary>
        /// Revenue and transfer amounts come from TR_KWOTA_MA; expenses and any other type come
        /// from TR_KWOTA_WN.
        /// </summary>
        private string GetSqlAmount()
        {
            return string.Format("(CASE WHEN TR_OPERACJA = {0} OR TR_OPERACJA = {1} THEN TR_KWOTA_MA ELSE TR_KWOTA_WN END)", ((int)OperationType.Revenue), ((int)OperationType.Transfer));
        }
        /// <summary>
        /// Loads the marker elements linked to the transaction, limited to markers enabled for its
        /// type (ZN_INCOME for revenue, ZN_EXPENSE for expense) and ordered by marker name. The
        /// transaction id is bound to the ? parameter, and other types return null before any
        /// query.
        /// </summary>
        private List<MarkerElemEntity> GetMarkers(Guid idTrans, int nOperation)
        {
            string sWhere;
            switch ((OperationType)nOperation)
            {
                case OperationType.Revenue:
                    sWhere = @"ZN_INCOME = 1";
                    break;
                case OperationType.Expense:
                    sWhere = @"ZN_EXPENSE = 1";
                    break;
                default:
                    return null;
            }


            var sql = @"SELECT ID_TRANS_ZNACZNIK_ELEM, ZNE_WARTOSC, ZNE_ID_ZNACZNIK
                            FROM TransZnacznikElem LEFT JOIN 
                                 ZnacznikElem ON ID_ZNACZNIK_ELEM = TZE_ID_ZNACZNIK_ELEM LEFT JOIN
                                 Znacznik ON ID_ZNACZNIK = ZNE_ID_ZNACZNIK
                            WHERE TZE_ID_TRANSAKCJA = ? AND TransZnacznikElem.ObjectState = 1 AND ";

            sql += sWhere;
            sql += " ORDER BY ZN_NAZWA";

            Task<List<MarkerElemEntity>> task = this.Connection.QueryAsync<MarkerElemEntity>(sql, idTrans);
            task.Wait();

            return task.Result;
        }
        /// <summary>
        /// Joins the Name values with ", " in list order. A null or empty list gives an empty
        /// string.
        /// </summary>
        private string GetMarkerNameList(List<MarkerElemEntity> markerList)
        {
            string sMarks = string.Empty;

            if (markerList != null)
            {
                foreach (var elem in markerList)
                {
                    if (!string.IsNullOrEmpty(sMarks))
                    {
                        sMarks += ", ";
                    }
                    sMarks += elem.Name;
                }
            }

            return sMarks;
        }

        /// <summary>
        /// Keeps a row unless a non-blank Markers filter is set and the upper-cased joined names do
        /// not contain it. For example, the filter "trip" keeps a row whose names are "Holiday,
        /// Trip".
        /// </summary>
        private bool TransactionFilter(GetTransactionsCriteria criteria, Transaction trans)
        {
            if (!string.IsNullOrWhiteSpace(criteria.FilterInfo.Markers))
            {
                // Filtr na znaczniki wykonywany aplikacyjnie bo w sql trudny do wykonania ze wzgledu na subselect
                var markerFilter = criteria.FilterInfo.Markers.ToUpper();
                var isMarkers = trans.MarkerNameList.ToUpper().Contains(markerFilter);
                if (!isMarkers)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Sprawdza czy tabela z transakcjami jest pusta
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyTable()
        {
            Guid idDB = AFContainer.ParamManager.CurrentFamilyDbId;

            bool isEmpty = true;

            try
            {
                var transFromDb = Connection.Table<TransactionEntity>().FirstOrDefaultAsync(x => x.FamilyDb == idDB && x.ObjectState != ObjectState.Deleted).Result;
                isEmpty = transFromDb == null;
            }
            catch (Exception)
            {
            }

            return isEmpty;
        }
    }
}
