/*
 * Builds a report of the period's transactions, either as a pie chart or as a table, for expenses,
 * incomes or the balance. ReloadDataTask loads the transactions into allTransactions on a
 * background task, using the saved period, the current filter and the primary currency. It then
 * calls UpdateData, which picks the chart or table builder by SelectedType, and that builder picks
 * the report kind by _kindReport. Expense and income reports are grouped through GetReportData by
 * SelectedGroup, while the balance sums every loaded transaction. Changing the type, grouping or
 * page only redraws from allTransactions, and a period change reloads. The chosen type and
 * grouping are stored through paramManager and restored in InitializeData.
 */
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.ExtensionMethods;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.Resources;
using landavik.Common.Tools;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories;
using TransactionsRepository = evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
  public class ReportViewModel : TransactionBaseViewModel
  {
    /// <summary>
    /// Its values are the ids of TypeItems and of the saved MakietaRaportTyp parameter, so they
    /// must stay in step with both.
    /// </summary>
    private enum TypeEnum
    {
      Chart = 0,
      Table = 1
    }
    /// <summary>
    /// Ids from 1000 upward are never members of this enum: GroupItems hands them to markers and
    /// records them in markerGroup.
    /// </summary>
    private enum GroupEnum
    {
      Category = 0,
      SubCategory = 1,
      AccountGroup = 2,
      Account = 3,
      ContractorGroup = 5,
      Contractor = 6
    }

    /// <summary>
    /// These are the values _kindReport can take, set by SelectedPageCommand; as the field starts
    /// at 0, the expense report is shown until another page is chosen.
    /// </summary>
    private const int EXPENSE = 0;
    private const int INCOME = 1;
    private const int BALANCE = 2;
    private int _kindReport;
    private CurrencyEntity primaryCurrency;
    private TransactionFilterInfo filter;
    private List<Transaction> allTransactions;
    private readonly ITransactionManager transactionManager;
    private readonly IParamManager paramManager;
    private IdNamePair2 selectedType;

    public List<IdNamePair2> typeItems;
    private bool _groupPickerVisible;
    private IdNamePair2 selectedGroup;
    public List<IdNamePair2> groupItems;
    private ObservableCollection<ReportDataElem> tableData;
    private PlotModel chartModel;
    private string totalText;
    /// <summary>
    /// Maps the synthetic group ids given to markers in GroupItems (1000, 1001, …) to marker ids,
    /// for the default branch of GetReportData.
    /// </summary>
    private readonly Dictionary<int, Guid> markerGroup = new Dictionary<int, Guid>();

    public ReportViewModel()
    {
      transactionManager = AFContainer.TransactionManager;
      paramManager = AFContainer.ParamManager;
    }

    protected override void InitializeData(InitParamBundle parameters = null)
    {
      base.InitializeData(parameters);
      _groupPickerVisible = true;
      // Reading GroupItems here builds the list, including the marker groups. If the saved id is
      // not in the list, for example when the contractor items are turned off, selectedGroup stays
      // null and SelectedGroup falls back to the first item.
      selectedGroup = GroupItems.FirstOrDefault(f => f.Id == paramManager.GetParamInt(eParam.MakietaRaportGrupowanie));
      selectedType = TypeItems.FirstOrDefault(f => f.Id == paramManager.GetParamInt(eParam.MakietaRaportTyp));
      var cm = AFContainer.CurrencyManager;
      primaryCurrency = cm.GetPrimaryCurrency();
      // Without a primary currency, chart labels keep the default "{0:N2}" format.
      if (primaryCurrency != null)
        currencyFormatOxy = cm.GetCurrencyFormat(primaryCurrency.LangId);
      filter = new TransactionFilterInfo();
      // Values above were written to backing fields without their setters, so bindings only see
      // them once InitControls raises the change notifications.
      InitControls();
    }
    private void InitControls()
    {
      OnPropertyChanged("ButtonIcon");
      OnPropertyChanged("GroupPickerVisible");
      OnPropertyChanged("GroupItems");
      OnPropertyChanged("SelectedGroup");
      OnPropertyChanged("FiltersState");
      OnPropertyChanged("SelectedType");
      OnPropertyChanged("IsChartVisible");
      OnPropertyChanged("IsTableVisible");
    }

    protected override Task ReloadDataTask()
    {
      // Loading and rendering both run off the UI thread, and the results reach the view only
      // through the property setters.
      return Task.Run(() =>
      {
        InitTransactions();
        UpdateData();
      });
    }

    private void InitTransactions()
    {
      try
      {
        var periodInfo = paramManager.GetPeriodData();
        // The criteria carry the period bounds and the current filter, so a new filter only
        // affects the data at the next reload.
        allTransactions = transactionManager.GetTransactionsByView(false, false,
          primaryCurrency?.Name, 0, -1, new TransactionsRepository.GetTransactionsCriteria
          {
            DateFrom = periodInfo.DateFrom,
            DateTo = periodInfo.DateTo,
            FilterInfo = filter
          });
      }
      catch
      {
        // Any failure while loading leaves an empty list, so every report then shows zero totals
        // instead of keeping older data.
        allTransactions = new List<Transaction>();
      }
    }

    private void UpdateData()
    {
      // Until the base class sets InitVM, property setters that fire while the page binds render
      // nothing.
      if (!InitVM)
        return;

      // Only one output is set at a time; the other is cleared so the hidden view does not keep
      // stale content.
      if (SelectedType.Id == (int)TypeEnum.Chart)
      {
        TableData = null;
        InitChart();
      }
      else
      {
        ChartModel = null;
        InitTable();
      }
    }

    #region CHART
    protected void InitChart()
    {
      switch (_kindReport)
      {
        case INCOME:
        InitChartOperations(ConstantValues.OperationType.Income);
        break;
        case EXPENSE:
        InitChartOperations(ConstantValues.OperationType.Expense);
        break;
        case BALANCE:
        InitChartBalances();
        break;
      }
    }

    protected void InitChartOperations(ConstantValues.OperationType type)
    {
      var model = new PlotModel();
      var pieSeries = CreatePieSeries();

      var total = 0m;
      var list = GetReportData(type);
      if (list != null)
        foreach (var grupedTr in list)
        {
          // Expenses are summed on AmountOwed and incomes on AmountHas. Sum over nullable values
          // skips nulls, so a group with only null amounts gives 0.
          var sum = type == ConstantValues.OperationType.Expense
            ? grupedTr.Sum(s => s.AmountOwed).GetValueOrDefault()
            : grupedTr.Sum(s => s.AmountHas).GetValueOrDefault();

          // Zero groups get no slice. For groups of 120, 0 and 80 the pie has two slices and the
          // total is 200.
          if (sum != 0)
          {
            int? color = null;
            var slice = new PieSlice(grupedTr.Key, (double)sum);
            // Only category and subcategory groupings carry a colour, taken from the group's first
            // transaction; other slices use the plot's default colours.
            if (SelectedGroup.Id == (int)GroupEnum.Category)
              color = grupedTr.FirstOrDefault()?.CategoryColor;
            if (SelectedGroup.Id == (int)GroupEnum.SubCategory)
              color = grupedTr.FirstOrDefault()?.SubCategoryColor;
            if (color != null)
              slice.Fill = SummaryViewModel.GetOxyColor(color.Value);

            pieSeries.Slices.Add(slice);
            total += sum;
          }
        }
      // A null result or one with no groups gets a placeholder slice with a tiny value so the pie
      // still draws. A list whose groups all sum to 0 is not empty and gets no placeholder.
      if (list == null || list.Count() == 0)
        pieSeries.Slices.Add(new PieSlice(AppResources.EmptyTxt, 0.001));
      model.Series.Add(pieSeries);

      ChartModel = model;
      // The total is formatted with KwotaToString using the primary currency's LangId, or null
      // without one.
      TotalText = AppResources.Sum + ": " + total.KwotaToString(primaryCurrency?.LangId);
    }

    protected void InitChartBalances()
    {
      var model = new PlotModel();
      var pieSeries = CreatePieSeries();

      // Balance ignores the grouping picker. It compares income entries summed on AmountHas
      // against expense entries summed on AmountOwed. With 500 and 320, for example, the balance
      // shown is 180.
      var incomes = allTransactions.Where(w => w.Operation == (int)ConstantValues.OperationType.Income).Sum(s => s.AmountHas).GetValueOrDefault();
      var expenses = allTransactions.Where(w => w.Operation == (int)ConstantValues.OperationType.Expense).Sum(s => s.AmountOwed).GetValueOrDefault();

      // Incomes come first and expenses second, coloured from the IncomeTextColor and
      // ExpenseTextColor resources.
      var sliceIncomes = new PieSlice(AppResources.Incomes, (double)incomes)
      {
        Fill = SummaryViewModel.GetOxyColorRes("IncomeTextColor")
      };
      pieSeries.Slices.Add(sliceIncomes);
      var sliceExpenses = new PieSlice(AppResources.Expenses, (double)expenses)
      {
        Fill = SummaryViewModel.GetOxyColorRes("ExpenseTextColor")
      };
      pieSeries.Slices.Add(sliceExpenses);
      model.Series.Add(pieSeries);

      ChartModel = model;
      // The balance is negative when expenses exceed incomes, for example 200 - 350 gives -150.
      TotalText = CommonResources.Balance + ": " + (incomes - expenses).KwotaToString(primaryCurrency?.LangId);
    }

    /// <summary>
    /// Used by both chart builders, so every pie shares these settings. Labels use
    /// currencyFormatOxy as read in InitializeData.
    /// </summary>
    private PieSeries CreatePieSeries()
    {
      var pieSeries = new PieSeries
      {
        StrokeThickness = 2.0,
        AngleSpan = 360,
        StartAngle = 0,
        Diameter = 0.55,
        OutsideLabelFormat = currencyFormatOxy
      };
      pieSeries.TextColor = SummaryViewModel.GetOxyColorRes("TextColor");
      return pieSeries;
    }
    #endregion CHART

    #region TABLE
    protected void InitTable()
    {
      switch (_kindReport)
      {
        case INCOME:
        InitTableOperations(ConstantValues.OperationType.Income);
        break;
        case EXPENSE:
        InitTableOperations(ConstantValues.OperationType.Expense);
        break;
        case BALANCE:
        InitTableBalances();
        break;
      }
    }

    /// <summary>
    /// Unlike the chart, zero groups are kept as rows. The last row, marked Suma, holds the total,
    /// so a null or empty result still gives a single sum row of 0.
    /// </summary>
    protected void InitTableOperations(ConstantValues.OperationType type)
    {
      var list = GetReportData(type);
      var total = 0m;
      var table = new List<ReportDataElem>();
      if (list != null)
        foreach (var grupedTr in list)
        {
          var sum = type == ConstantValues.OperationType.Expense
              ? grupedTr.Sum(s => s.AmountOwed).GetValueOrDefault()
              : grupedTr.Sum(s => s.AmountHas).GetValueOrDefault();

          table.Add(new ReportDataElem
          {
            Name = grupedTr.Key,
            Value = sum,
            LangId = primaryCurrency?.LangId,
            Suma = false
          });

          total += sum;
        }

      table.Add(new ReportDataElem
      {
        Name = AppResources.Sum,
        Value = total,
        LangId = primaryCurrency?.LangId,
        Suma = true
      });

      TableData = new ObservableCollection<ReportDataElem>(table);
    }

    /// <summary>
    /// Uses the same sums as InitChartBalances and ends with a balance row marked Suma.
    /// </summary>
    protected void InitTableBalances()
    {
      var incomes = allTransactions.Where(w => w.Operation == (int)ConstantValues.OperationType.Income).Sum(s => s.AmountHas).GetValueOrDefault();
      var expenses = allTransactions.Where(w => w.Operation == (int)ConstantValues.OperationType.Expense).Sum(s => s.AmountOwed).GetValueOrDefault();

      var table = new List<ReportDataElem>
      {
        new ReportDataElem
        {
          Name = AppResources.Incomes,
          Value = incomes,
          LangId = primaryCurrency?.LangId,
          Suma = false
        },
        new ReportDataElem
        {
          Name = AppResources.Expenses,
          Value = expenses,
          LangId = primaryCurrency?.LangId,
          Suma = false
        },
        new ReportDataElem
        {
          Name = CommonResources.Balance,
          Value = incomes - expenses,
          LangId = primaryCurrency?.LangId,
          Suma = true
        }
      };

      TableData = new ObservableCollection<ReportDataElem>(table);
    }
    #endregion TABLE

    #region LOAD DATA
    /// <summary>
    /// Keeps only transactions of the given operation and groups them by a name chosen by
    /// SelectedGroup. For account and account-group grouping, expenses use the owed side and
    /// incomes the has side. The result is null when the id is neither a GroupEnum value nor a key
    /// in markerGroup.
    /// </summary>
    private IEnumerable<IGrouping<string, Transaction>> GetReportData(ConstantValues.OperationType type)
    {
      var trArray = allTransactions.Where(w => w.Operation == (int)type);

      IEnumerable<IGrouping<string, Transaction>> result = null;
      switch ((GroupEnum)SelectedGroup.Id)
      {
        case GroupEnum.Category:
        result = trArray.GroupBy(g => g.CategoryName);
        break;
        case GroupEnum.SubCategory:
        result = trArray.GroupBy(g => g.SubCategoryName);
        break;
        case GroupEnum.Account:
        if (type == ConstantValues.OperationType.Expense)
          result = trArray.GroupBy(g => g.AccountOwedName);
        else
          result = trArray.GroupBy(g => g.AccountHasName);
        break;
        case GroupEnum.AccountGroup:
        if (type == ConstantValues.OperationType.Expense)
          result = trArray.GroupBy(g => g.AccountOwedGroupName);
        else
          result = trArray.GroupBy(g => g.AccountHasGroupName);
        break;
        case GroupEnum.Contractor:
        result = trArray.GroupBy(g => g.ContractorName);
        break;
        case GroupEnum.ContractorGroup:
        result = trArray.GroupBy(g => g.ContractorGroupName);
        break;
        default:
        if (markerGroup.TryGetValue(SelectedGroup.Id, out var markerId))
          result = trArray.GroupBy(g => g.MarkerList.FirstOrDefault(x => x.MarkerId == markerId)?.Name ?? AppResources.OtherTxt);
        else
          result = null;
        break;
      }
      return result;
    }
    #endregion LOAD DATA

    #region PROPERTIES
    public string ButtonIcon
    {
      get => SelectedType.Id == (int)TypeEnum.Chart ? "Chart" : "Table";
    }
    public LANDAVIKButton.eState FiltersState
    {
      // On when a filter exists and differs from its default values, which lights the filter
      // button.
      get => filter != null && !filter.IsDefaultValue(true) ? LANDAVIKButton.eState.On : LANDAVIKButton.eState.Off;
    }
    public IdNamePair2 SelectedType
    {
      // Falls back to the first item, Chart.
      get => selectedType ?? TypeItems[0];
      set
      {
        SetProperty(ref selectedType, value);
        OnPropertyChanged("IsChartVisible");
        OnPropertyChanged("IsTableVisible");
        // The redraw runs in the background while the choice is saved straight away.
        Task.Run(() => { UpdateData(); });
        paramManager.SetParamInt(eParam.MakietaRaportTyp, selectedType.Id);
      }
    }
    public List<IdNamePair2> TypeItems
    {
      get
      {
        // Built once on first read, so every later lookup by id sees the same item objects.
        if (typeItems == null)
          typeItems = new List<IdNamePair2>
          {
          new IdNamePair2{ Id = (int)TypeEnum.Chart, Name = "Wykres"},
          new IdNamePair2{ Id = (int)TypeEnum.Table, Name = "Tabela"}
          };
        return typeItems;
      }
    }
    public bool GroupPickerVisible
    {
      get => _groupPickerVisible;
      set => SetProperty(ref _groupPickerVisible, value);
    }
    public IdNamePair2 SelectedGroup
    {
      get => selectedGroup ?? GroupItems[0];
      set
      {
        SetProperty(ref selectedGroup, value);
        Task.Run(() => { UpdateData(); });
        // The picker's two-way binding writes the fallback item back while the page binds, before
        // InitializeData has read the saved grouping, so only later choices are saved.
        if (InitVM)
          paramManager.SetParamInt(eParam.MakietaRaportGrupowanie, selectedGroup.Id);
      }
    }
    public List<IdNamePair2> GroupItems
    {
      get
      {
        // Built once on first read. The contractor items appear only when
        // KorzystajZModułuKsięgowość is true, and marker ids start at 1000, counted up in the
        // order the markers are returned.
        if (groupItems == null)
        {
          groupItems = new List<IdNamePair2>
          {
          new IdNamePair2{ Id = (int)GroupEnum.Category, Name = CommonResources.Categories},
          new IdNamePair2{ Id = (int)GroupEnum.SubCategory, Name = CommonResources.SubCategories},
          new IdNamePair2{ Id = (int)GroupEnum.Account, Name = CommonResources.Accounts},
          new IdNamePair2{ Id = (int)GroupEnum.AccountGroup, Name = CommonResources.AccountGroups}
          };

          if (paramManager.GetParamBool(eParam.KorzystajZModułuKsięgowość))
          {
            groupItems.Add(new IdNamePair2
            {
              Id = (int)GroupEnum.Contractor,
              Name = CommonResources.Contractors
            });
            groupItems.Add(new IdNamePair2
            {
              Id = (int)GroupEnum.ContractorGroup,
              Name = CommonResources.ContractorGroups
            });
          }

          var markerManager = AFContainer.MarkerManager;
          var markersTask = Task.Run(() => markerManager.GetEntities(true));
          // Wait blocks the calling thread, which can be the UI thread during binding, until the
          // markers are loaded.
          markersTask.Wait();
          var i = 1000;

          // Cleared before filling so the dictionary holds exactly the marker ids listed here.
          markerGroup.Clear();
          foreach (var marker in markersTask.Result)
          {
            markerGroup.Add(i, marker.Id);
            groupItems.Add(new IdNamePair2
            {
              Id = i,
              Name = marker.Name
            });
            i++;
          }
        }
        return groupItems;
      }
    }
    public ObservableCollection<ReportDataElem> TableData
    {
      get => tableData;
      set => SetProperty(ref tableData, value);
    }
    public bool IsTableVisible
    {
      get => SelectedType.Id == (int)TypeEnum.Table;
    }
    public PlotModel ChartModel
    {
      get => chartModel;
      set => SetProperty(ref chartModel, value);
    }
    public bool IsChartVisible
    {
      get => SelectedType.Id == (int)TypeEnum.Chart;
    }
    public string TotalText
    {
      get => totalText;
      set => SetProperty(ref totalText, value);
    }
    #endregion PROPERTIES

    #region COMANDS
    public ICommand ReportCommand
    {
      get
      {
        if (reportCommand == null)
          reportCommand = new Command(() =>
          {
            // This selects the other item of TypeItems. So the saved parameter and the getters all
            // read the toggled value.
            if (SelectedType.Id == (int)TypeEnum.Chart)
              selectedType = TypeItems.First(f => f.Id == (int)TypeEnum.Table);
            else
              selectedType = TypeItems.First(f => f.Id == (int)TypeEnum.Chart);

            OnPropertyChanged("SelectedType");
            // ButtonIcon has no setter, so it must be notified here for the icon to change.
            OnPropertyChanged("ButtonIcon");
            OnPropertyChanged("IsChartVisible");
            OnPropertyChanged("IsTableVisible");
            Task.Run(() => { UpdateData(); });
            paramManager.SetParamInt(eParam.MakietaRaportTyp, selectedType.Id);
          });
        return reportCommand;
      }
    }
    private string currencyFormatOxy = "{0:N2}";
    private ICommand reportCommand;
    private ICommand filterPanelCommand;
    private ICommand selectedPageCommand;
    private ICommand periodChangedCommand;

    public ICommand FilterPanelCommand
    {
      get
      {
        if (filterPanelCommand == null)
          filterPanelCommand = new Command(async () =>
          {
            var parameters = new InitParamBundle
            {
              { "FilterInfo", filter },
            { "TransactionsView", false }
            };
            var page = new TransactionFilterPage(parameters);
            await NavigationPushAsync(page);
            // The callback is attached once the push has finished.
            page.FilterChanged = FilterPage_FilterChanged;
          });
        return filterPanelCommand;
      }
    }
    /// <summary>
    /// Only stores the filter and updates the button state. Nothing is reloaded here, so the data
    /// changes at the next reload, such as a period change.
    /// </summary>
    private void FilterPage_FilterChanged(TransactionFilterInfo newFilter)
    {
      filter = newFilter;
      OnPropertyChanged("FiltersState");
    }
    public ICommand SelectedPageCommand
    {
      get
      {
        if (selectedPageCommand == null)
          selectedPageCommand = new Command(p =>
          {
            // Non-int parameters are ignored, and choosing the page already shown does not redraw.
            if (p is int)
            {
              var i = (int)p;
              if (i != _kindReport)
              {
                _kindReport = i;
                // The balance ignores grouping, so the picker is hidden for it.
                GroupPickerVisible = _kindReport != BALANCE;
                Task.Run(() => { UpdateData(); });
              }
            }
          });
        return selectedPageCommand;
      }
    }
    public ICommand PeriodChangedCommand
    {
      get
      {
        if (periodChangedCommand == null)
          periodChangedCommand = new Command(async () =>
          {
            await ReloadData();
            // After reloading, this notifies MessagingCenter subscribers of
            // msgRefreshTransactionListAppering, with this view model as sender.
            MessagingCenter.Send<object>(this, LANDAVIKMessages.msgRefreshTransactionListAppering);
          });
        return periodChangedCommand;
      }
    }
    #endregion COMANDS
  }
}
