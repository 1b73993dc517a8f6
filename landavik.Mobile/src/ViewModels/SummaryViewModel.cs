/*
 * Computes the account totals and an income, expense and balance bar chart for the summary screen.
 * InitializeData picks the primary currency and the chart label format that goes with it.
 * ReloadDataTask then runs UpdateData on a worker thread. UpdateData reads the accounts,
 * recomputes three totals, raises change notifications for the bound properties and rebuilds
 * ChartModel from the period sums. The properties only read fields set by the last run, and
 * PeriodChangedCommand repeats the reload and then broadcasts a refresh message.
 */
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using landavik.Common;
using landavik.Common.Logging;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Tools;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Themes;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using landavik.Common.Resources;
using landavik.Common.ExtensionMethods;
using evsaNor.Repository.Repositories.Base;

namespace landavik.Mobile.ViewModels
{
    public class SummaryViewModel : TransactionBaseViewModel
    {
        /// <summary>
        /// Stays null when there is no currency manager or no primary currency, and FormatAmount
        /// then passes a null language id.
        /// </summary>
        private CurrencyEntity primaryCurrency = null;
        protected bool bInit = false;
        private List<AccountEntity> accountsList = null;
        private readonly ITransactionManager _transactionManager;
        private readonly IAccountManager _accountsManager;
        private readonly IParamManager _paramManager;

        private decimal summary = 0;
        private decimal available = 0;
        private decimal credit = 0;

        private OxyPlot.PlotModel chartModel = null;

        private ICommand periodChangedCommand;

        /// <summary>
        /// Label format for the chart bars; it keeps this two-decimal number format unless
        /// InitializeData finds a primary currency.
        /// </summary>
        private string currencyFormatOxy = "{0:N2}";

        public SummaryViewModel()
        {
            _transactionManager = AFContainer.TransactionManager;
            _accountsManager = AFContainer.AccountManager;
            _paramManager = AFContainer.ParamManager;
        }

        protected override void InitializeData(InitParamBundle parameters = null)
        {
            base.InitializeData(parameters);
            // FormatAmount and the chart labels both read the values set here, so anything
            // formatted before this runs uses the defaults.
            var svcCurrency = AFContainer.CurrencyManager;
            if (svcCurrency != null)
            {
                primaryCurrency = svcCurrency.GetPrimaryCurrency();
                if (primaryCurrency != null)
                    currencyFormatOxy = svcCurrency.GetCurrencyFormat(primaryCurrency.LangId);
            }
        }

        protected override Task ReloadDataTask()
        {
            // UpdateData runs on a thread-pool thread; a failure is shown to the user, logged
            // under this class and UpdateData, and rethrown so the returned task ends faulted.
            return Task.Run(() =>
                    {
                        try
                        {
                            UpdateData();
                        }
                        catch (Exception e)
                        {
                            ShowException(e);
                            LogErrorManager.LogError(e, nameof(SummaryViewModel), nameof(UpdateData));
                            throw e;
                        }
                    }
            );
        }

        protected void UpdateData()
        {
            try
            {
                accountsList = _accountsManager.GetEntities(true);

                // Totals are reset on each run so repeated reloads don't add up. Only accounts
                // with Active == 1 count: each adds to summary, those with Availability == 1 add
                // to available, and negative balances add to credit. Example: active balances 100
                // (available), -30 (available) and 50 (not available) give summary 120, available
                // 70 and credit -30.
                summary = available = credit = 0;
                foreach (AccountEntity account in accountsList)
                    if (account.Active == 1)
                    {
                        summary += account.Balance;
                        if (account.Availability == 1)
                            available += account.Balance;
                        if (account.Balance < 0)
                            credit += account.Balance;
                    }
                // A negative available total is shown as zero, so an only available balance of -30
                // gives available 0 while credit stays -30.
                if (available < 0.0M)
                    available = 0.0M;

                // The getters below only read the fields, so each value and its formatted text
                // must be announced for the view to read them again.
                OnPropertyChanged("Summary");
                OnPropertyChanged("SummaryTxt");

                OnPropertyChanged("Available");
                OnPropertyChanged("AvailableTxt");

                OnPropertyChanged("Credit");
                OnPropertyChanged("CreditTxt");
                // CreditVisible depends on credit, so it is raised together with it.
                OnPropertyChanged("CreditVisible");

                InitChartBalances();
                // Raised even when InitChartBalances returned early without building a model, in
                // which case the view reads the previous chart again.
                OnPropertyChanged("ChartModel");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #region Summary

        private string FormatAmount(decimal amount)
        {
            return amount.KwotaToString(primaryCurrency?.LangId);
        }

        public Decimal Summary => summary;

        public String SummaryTxt => FormatAmount(summary);

        public Decimal Available => available;

        public String AvailableTxt => FormatAmount(available);

        public Decimal Credit => credit;

        public String CreditTxt => FormatAmount(credit);

        /// <summary>
        /// Hides the credit line when no active account has a negative balance.
        /// </summary>
        public Boolean CreditVisible => (credit != 0M);

        public PlotModel ChartModel
        {
            get => chartModel;
            set => SetProperty(ref chartModel, value);
        }
        #endregion

        #region charts
        private void InitChartBalances()
        {
            PeriodData period = _paramManager.GetPeriodData();
            decimal[] sums = _transactionManager.GetSum(period);

            // The code reads sums[0] as income and sums[1] as expense; any other length leaves the
            // existing ChartModel untouched.
            if (sums.Length != 2)  return;

            // The balance bar is income minus expense, so 5000 income and 3200 expense give 1800.
            double dBalance = Convert.ToDouble(sums[0] - sums[1]);

            OxyColor oxyColorIn = GetOxyColorRes("IncomeTextColor");

            OxyColor oxyColorOut = GetOxyColorRes("ExpenseTextColor");

            OxyColor oxyColorBal = GetOxyColorRes("Primary");

            // Each bar's CategoryIndex points into the left axis labels (0 Balance, 1 Expenses, 2
            // Incomes), so the label order and these indexes must change together.
            BarSeries barSeries = new BarSeries()
            {
                ItemsSource = new List<BarItem>
                {
                    new BarItem { Value = Convert.ToDouble(sums[0]), CategoryIndex= 2, Color = oxyColorIn},
                    new BarItem { Value = Convert.ToDouble(sums[1]), CategoryIndex= 1, Color = oxyColorOut},
                    new BarItem { Value = dBalance, CategoryIndex= 0, Color = oxyColorBal}
                },
                LabelPlacement = LabelPlacement.Base,
                LabelMargin = 10,
                LabelFormatString = currencyFormatOxy,
                RenderInLegend = false,

                TextColor = ThemeManager.GetCurrentTheme() == OSAppTheme.Dark ? OxyColor.FromRgb(255,255,255): OxyColor.FromRgb(0,0,0),
                StrokeColor = GetOxyColorRes("PageBackground"),
                FontSize = (double)Application.Current.Resources["DefaultTextSize"]
            };

            // Create model with some basic properties:
            PlotModel plotModel = new PlotModel
            {
                PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0),
                PlotAreaBorderColor = GetOxyColorRes("PageBackground")
            };
            plotModel.Series.Add(barSeries);

            // The left category axis carries the three labels and draws no axis line, grid lines
            // or ticks.
            plotModel.Axes.Add(new CategoryAxis
            {
                Position = AxisPosition.Left,
                Key = "AxisL",
                AxislineStyle = LineStyle.None,
                MajorGridlineStyle = LineStyle.None,
                MajorGridlineThickness = 0,
                MajorTickSize = 0,
                GapWidth = 0.25,
                TextColor = GetOxyColorRes("TextColor"),
                FontSize = (double)Application.Current.Resources["LabelTextSize"],
                ItemsSource = new string[] { CommonResources.Balance, AppResources.Expenses, AppResources.Incomes }
            });
            // The bottom value axis is hidden, so only the bar labels show the amounts.
            plotModel.Axes.Add(new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                Key = "AxisB",
                IsAxisVisible = false
            });

            ChartModel = plotModel;
        }

        /// <summary>
        /// Reads a Xamarin.Forms Color resource and converts it to an OxyColor through
        /// System.Drawing.Color; the key must exist and hold a Color, otherwise the lookup or the
        /// cast throws.
        /// </summary>
        public static OxyColor GetOxyColorRes(string colorRes)
        {
            Color c = (Color) Application.Current.Resources[colorRes];
            System.Drawing.Color sysColor = (System.Drawing.Color)c;
            // ToArgb packs alpha, red, green and blue into one int as 0xAARRGGBB, which is the
            // layout FromUInt32 reads.
            return GetOxyColor(sysColor.ToArgb());
        }

        public static OxyColor GetOxyColor(int color) {
            // The cast keeps the bit pattern, so an opaque color whose int is negative becomes a
            // uint with alpha 0xFF.
            return OxyColor.FromUInt32((uint)color);
        }
        #endregion

        #region Commands

        public ICommand PeriodChangedCommand
        {
            get
            {
                // The command is created on first access and cached afterwards.
                if (periodChangedCommand == null)
                {
                    periodChangedCommand = new Command(async () =>
                    {
                        // The reload is awaited, so the message goes out only after the totals and
                        // the chart have been rebuilt.
                        await ReloadData();
                        MessagingCenter.Send<object>(this, LANDAVIKMessages.msgRefreshTransactionListAppering);
                    });
                }
                return periodChangedCommand;
            }
        }

        #endregion
    }
}
