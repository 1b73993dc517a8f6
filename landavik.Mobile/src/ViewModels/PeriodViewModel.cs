/*
 * Lets the user pick a reporting period by editing one PeriodData object received at
 * initialization, in place. Boolean "Active" properties act as option switches. Choosing a period
 * kind goes through UpdatePeriod, and choosing a period type goes through FromToChanged; both
 * write into periodData and then re-raise the bound flags. DateChanged then reloads the date,
 * month and year pickers from periodData, and picker setters write user edits back through
 * periodData's Set methods. The year list comes from transaction years plus margins, and the
 * previous/next commands extend it. Save validates the range, closes the modal page and hands
 * periodData to PeriodChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using landavik.Common.Models;
using landavik.Common.Tools;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class PeriodViewModel : landavik.Common.ViewModels.BaseViewModel
    {
		/// <summary>
		/// Callback that Save invokes with the edited periodData, after the modal page has been
		/// popped.
		/// </summary>
		public Action<Common.Tools.PeriodData> PeriodChanged;
		/// <summary>
		/// Set only by InitializeData; most setters and the commands read it without a null check,
		/// so it must be present before the view binds to them.
		/// </summary>
		private PeriodData periodData;
		/// <summary>
		/// Lowest and highest ids in _yearItems; PrevPeriod and NextPeriod move them outward one
		/// year at a time.
		/// </summary>
		private int firstYear;
		private int lastYear;
		private List<IdNamePair2> _monthItems;
		private List<IdNamePair2> _yearItems;

		/// <summary>
		/// Picker backing fields. DateFromChanged and DateToChanged fill them directly instead of
		/// going through the setters, so reloading from periodData never writes back into it.
		/// </summary>
		DateTime _dateFrom;
        IdNamePair2 _selectedMonthFrom;
        IdNamePair2 _selectedYearFrom;
        DateTime _dateTo;
        IdNamePair2 _selectedMonthTo;
        IdNamePair2 _selectedYearTo;

#region init
		/// <summary>
		/// Only a PeriodData under AParameters.Period starts the setup; any other value leaves the
		/// view model empty.
		/// </summary>
		protected override void InitializeData(Common.ViewModels.Base.InitParamBundle parameters)
		{
			base.InitializeData(parameters);
			if (parameters.TryGetValue(AParameters.Period, out var period))
			{
				if (period is PeriodData pd)
				{
					periodData = pd;
					// Years come first because UpdatePeriod ends in DateChanged, which looks up
					// the selected years in YearItems.
					UpdateYears();
					UpdatePeriod(periodData.Period, true);
				}
			}
		}
		/// <summary>
		/// Example: choosing Week while the type is FromTo switches pt to Current, stores both
		/// values and calls periodData.PeriodChanged(). Life is always forced to Current. The
		/// selection flags are re-raised whether or not anything changed.
		/// </summary>
		void UpdatePeriod(ePeriod p, bool forceReload = false)
		{
			if (periodData == null)
			{
				return;
			}

			var pt = periodData.PeriodType;
			bool forceRefresh = forceReload;
			
			if (p == ePeriod.Life || (p == ePeriod.Week && pt == ePeriodType.FromTo))
			{
				pt = ePeriodType.Current;
				forceRefresh = true;
			}

			// periodData is written and notified only when the period or its type actually
			// differs, which forces the type-related notifications as well.
			if (p != periodData.Period || pt != periodData.PeriodType)
			{
				periodData.Period = p;
				periodData.PeriodType = pt;
				periodData.PeriodChanged();
				forceRefresh = true;
			}

			if (forceRefresh)
			{
				UpdatePeriodType();
			}

			OnPropertyChanged(nameof(DayActive));
			OnPropertyChanged(nameof(WeekActive));
			OnPropertyChanged(nameof(MonthActive));
			OnPropertyChanged(nameof(YearActive));
			OnPropertyChanged(nameof(LifeActive));
			OnPropertyChanged(nameof(LifeNotActive));

			OnPropertyChanged(nameof(DateVisible));
			OnPropertyChanged(nameof(YearVisible));
			OnPropertyChanged(nameof(MonthVisible));
			OnPropertyChanged(nameof(WeekVisible));

			DateChanged();
		}

		/// <summary>
		/// Unlike UpdatePeriod, this stores the type without checking the period kind and always
		/// notifies periodData.
		/// </summary>
		private void FromToChanged(ePeriodType type)
		{
			if (periodData == null)
			{
				return;
			}
			periodData.PeriodType = type;
			periodData.PeriodChanged();
			
			UpdatePeriodType();
			DateChanged();
		}
		/// <summary>
		/// Only raises notifications; the values themselves are computed from periodData by the
		/// getters.
		/// </summary>
		void UpdatePeriodType()
		{
			OnPropertyChanged(nameof(CurrentActive));
			OnPropertyChanged(nameof(ParticularActive));
			OnPropertyChanged(nameof(FromToActive));
			OnPropertyChanged(nameof(FromToVisible));
			OnPropertyChanged(nameof(PeriodFromTo));
			
			OnPropertyChanged(nameof(MonthRowWidth));
			OnPropertyChanged("MonthColSpace");
		}
		/// <summary>
		/// Example, with the current year 2024: a first transaction year of 2019 gives 2014. A last
		/// transaction year of 2017 is more than five years back, so 2024 is used, which gives
		/// 2026. The list is 2014–2026, widened to cover periodData's dates unless the period is
		/// Life. A result of 0 falls back to the current year.
		/// </summary>
		void UpdateYears()
		{
			if (_yearItems == null)
			{
				_yearItems = new List<IdNamePair2>();
			}
			else
			{
				// The existing list instance is reused, so bindings keep the same object and are
				// refreshed by the notification at the end.
				_yearItems.Clear();
			}

			if (periodData != null)
			{
				var tm = Common.AFContainer.TransactionManager;
				firstYear = tm.GetTransYear(true);
				if (firstYear == 0)
				{
					firstYear = DateTime.Now.Year;
				}
				firstYear -= 5;

				lastYear = tm.GetTransYear(false);
				if (lastYear == 0 || DateTime.Now.Year - lastYear > 5)
				{
					lastYear = DateTime.Now.Year;
				}
				lastYear += 2;

				if (periodData.Period != ePeriod.Life)
				{
					if (periodData.DateFrom.Year < firstYear)
					{
						firstYear = periodData.DateFrom.Year;
					}
					if (periodData.DateTo.Year > lastYear)
					{
						lastYear = periodData.DateTo.Year;
					}
				}
				
				for (int i = firstYear; i <= lastYear; i++)
				{
					_yearItems.Add(new IdNamePair2 { Id = i, Name = i.ToString() });
				}
			}
			OnPropertyChanged(nameof(YearItems));
		}
#endregion
#region properties
		/// <summary>
		/// For Day, Week, Month and Year, true on a different period applies it with a forced
		/// reload. Any other value only re-raises the flag, so the control snaps back to the model
		/// state.
		/// </summary>
		public bool DayActive {
			get
			{
				return periodData?.Period == ePeriod.Day;
			}
			set
			{
				if(value && periodData.Period != ePeriod.Day)
				{
					UpdatePeriod(ePeriod.Day, true);
				}
				else
				{
					OnPropertyChanged(nameof(DayActive));
				}
			}
		}
		public bool WeekActive {
			get
			{
				return periodData?.Period == ePeriod.Week;
			}
			set
			{
				if(value && periodData.Period != ePeriod.Week)
				{
					UpdatePeriod(ePeriod.Week, true);
				}
				else
				{
					OnPropertyChanged(nameof(WeekActive));
				}
			}
		}
		public bool MonthActive {
			get
			{
				return periodData?.Period == ePeriod.Month;
			}
			set
			{
				if(value && periodData.Period != ePeriod.Month)
				{
					UpdatePeriod(ePeriod.Month, true);
				}
				else
				{
					OnPropertyChanged(nameof(MonthActive));
				}
			}
		}
		public bool YearActive {
			get
			{
				return periodData?.Period == ePeriod.Year;
			}
			set
			{
				if(value && periodData.Period != ePeriod.Year)
				{
					UpdatePeriod(ePeriod.Year, true);
				}
				else
				{
					OnPropertyChanged(nameof(YearActive));
				}
			}
		}
		/// <summary>
		/// Unlike the other period switches, selecting Life saves at once, which closes the page
		/// when validation passes; false is ignored without a notification.
		/// </summary>
		public bool LifeActive {
			get
			{
				return periodData?.Period == ePeriod.Life;
			}
			set
			{
				if(value && periodData.Period != ePeriod.Life)
				{
					UpdatePeriod(ePeriod.Life);
					Save();
				}
			}
		}
		public bool LifeNotActive => !LifeActive;

		/// <summary>
		/// The type switches follow the same pattern as the period switches but go through
		/// FromToChanged.
		/// </summary>
		public bool CurrentActive {
			get
			{
				return periodData?.PeriodType == ePeriodType.Current;
			}
			set
			{
				if(value && periodData.PeriodType != ePeriodType.Current)
				{
					FromToChanged(ePeriodType.Current);
				}
				else
				{
					OnPropertyChanged(nameof(CurrentActive));
				}
			}
		}
		public bool ParticularActive {
			get
			{
				return periodData?.PeriodType == ePeriodType.Particular;
			}
			set
			{
				if(value && periodData.PeriodType != ePeriodType.Particular)
				{
					FromToChanged(ePeriodType.Particular);
				}
				else
				{
					OnPropertyChanged(nameof(ParticularActive));
				}
			}
		}
		public bool FromToActive {
			get
			{
				return periodData?.PeriodType == ePeriodType.FromTo;
			}
			set
			{
				if(value && periodData.PeriodType != ePeriodType.FromTo)
				{
					FromToChanged(ePeriodType.FromTo);
				}
				else
				{
					OnPropertyChanged(nameof(FromToActive));
				}
			}
		}
		/// <summary>
		/// If periodData is null, the null comparison with Week is true, so FromToVisible is true
		/// and WeekVisible is false.
		/// </summary>
		public bool FromToVisible => periodData?.Period != ePeriod.Week ? true : false;
		public bool WeekVisible => periodData?.Period == ePeriod.Week ? true : false;
		public bool PeriodFromTo => periodData?.PeriodType == ePeriodType.FromTo && periodData?.Period != ePeriod.Life ? true : false;
		public bool DateVisible => periodData?.Period == ePeriod.Day ? true : false;
		public bool YearVisible => periodData?.Period == ePeriod.Month || periodData?.Period == ePeriod.Year ? true : false;
		public bool MonthVisible => periodData?.Period == ePeriod.Month ? true : false;
		public GridLength MonthRowWidth
		{
			get
			{
				// A star row is shown only in FromTo mode for a period other than Life; a zero
				// length hides it.
				return PeriodFromTo ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
			}
		}
		public string WeekInfo => periodData?.GetText();

		/// <summary>
		/// Built once from the app culture's month names. Ids are index + 1, so they match
		/// DateTime.Month. The empty 13th name is skipped, and each name gets a capital first
		/// letter, for example "march" becomes "March".
		/// </summary>
		public List<IdNamePair2> MonthItems
		{
			get
			{
				if (_monthItems == null)
				{
					_monthItems = new List<IdNamePair2>();
					var monthArr = Common.LANDAVIKCommon.AppCurrentCulture.DateTimeFormat.MonthNames;
					for(int i = 0; i < monthArr.Length; i++)
					{
						var name = monthArr[i];
						if(!string.IsNullOrEmpty(name))
						{
							_monthItems.Add(new IdNamePair2 { Id = i + 1, Name = name.Substring(0, 1).ToUpper() + name.Substring(1) });
						}
					}
				}
				return _monthItems;
			}
		}

		public List<IdNamePair2> YearItems => _yearItems;

		private void DateChanged()
		{
			DateFromChanged();
			DateToChanged();
		}
		private void DateFromChanged()
		{
			switch (periodData.Period)
			{
				case ePeriod.Day:
					// DateTime.MinValue is treated as an unset start and shown as the current
					// date, but only in the picker; periodData is not changed.
					_dateFrom = periodData.DateFrom.Ticks == DateTime.MinValue.Ticks ? DateTime.Now : periodData.DateFrom;
					OnPropertyChanged(nameof(DateFrom));
					
					break;
				case ePeriod.Week:
					OnPropertyChanged(nameof(WeekInfo));
					break;
				case ePeriod.Month:
				case ePeriod.Year:
					if (periodData.Period == ePeriod.Month)
					{
						// FirstOrDefault yields null when the date's year or month is not in the
						// list, which leaves that picker empty.
						_selectedMonthFrom = MonthItems.FirstOrDefault(x => x.Id == periodData.DateFrom.Month);
						OnPropertyChanged(nameof(SelectedMonthFrom));
					}
					_selectedYearFrom = YearItems.FirstOrDefault(x => x.Id == periodData.DateFrom.Year);
					OnPropertyChanged(nameof(SelectedYearFrom));
					break;
				case ePeriod.Life:
					break;
			}
		}
		
		/// <summary>
		/// For Day, the chosen date goes to periodData. Outside FromTo mode, the to-picker is
		/// reloaded from periodData.DateTo so it shows the end date periodData now holds.
		/// </summary>
		public DateTime DateFrom
		{
			get
			{
				return _dateFrom;
			}
			set
			{
				SetProperty(ref _dateFrom, value);
				if(periodData != null && periodData.Period == ePeriod.Day)
				{
					periodData.SetDayFrom(value);
					UpdatePeriodType();
					if(periodData.PeriodType != ePeriodType.FromTo)
					{
						_dateTo = periodData.DateTo;
						OnPropertyChanged(nameof(DateTo));
					}
				}
			}
		}
		public IdNamePair2 SelectedMonthFrom
		{
			get
			{
				return _selectedMonthFrom;
			}
			set
			{
				// A null value, or the same id again, is stored without touching periodData, so
				// reloads from DateFromChanged do not loop back into the Set methods.
				if(value != null && _selectedMonthFrom?.Id != value.Id)
				{
					periodData.SetMonthFrom(value.Id);
				}
				SetProperty(ref _selectedMonthFrom, value);
			}
		}
		public IdNamePair2 SelectedYearFrom
		{
			get
			{
				return _selectedYearFrom;
			}
			set
			{
				if(value != null && _selectedYearFrom?.Id != value.Id)
				{
					periodData.SetYearFrom(value.Id);
				}
				SetProperty(ref _selectedYearFrom, value);
			}
		}
		private void DateToChanged()
		{
			switch (periodData.Period)
			{
				case ePeriod.Day:
					// DateTime.MaxValue is the unset end marker; it is shown as the current date
					// without changing periodData.
					_dateTo = periodData.DateTo.Ticks == DateTime.MaxValue.Ticks ? DateTime.Now : periodData.DateTo;
					OnPropertyChanged(nameof(DateTo));
					break;
				case ePeriod.Week:
					OnPropertyChanged(nameof(WeekInfo));
					break;
				case ePeriod.Month:
				case ePeriod.Year:
					if (periodData.Period == ePeriod.Month)
					{
						_selectedMonthTo = MonthItems.FirstOrDefault(x => x.Id == periodData.DateTo.Month);
						OnPropertyChanged(nameof(SelectedMonthTo));
					}
					_selectedYearTo = YearItems.FirstOrDefault(x => x.Id == periodData.DateTo.Year);
					OnPropertyChanged(nameof(SelectedYearTo));
					break;
				case ePeriod.Life:
					break;
			}
		}
		/// <summary>
		/// Only Day periods write the chosen end date back; the from-picker is not adjusted.
		/// </summary>
		public DateTime DateTo
		{
			get
			{
				return _dateTo;
			}
			set
			{
				SetProperty(ref _dateTo, value);
				if(periodData != null && periodData.Period == ePeriod.Day)
				{
					periodData.SetDayTo(value);
				}
			}
		}
		public IdNamePair2 SelectedMonthTo
		{
			get
			{
				return _selectedMonthTo;
			}
			set
			{
				if(value != null && _selectedMonthTo?.Id != value.Id)
				{
					periodData.SetMonthTo(value.Id);
				}
				SetProperty(ref _selectedMonthTo, value);
			}
		}
		public IdNamePair2 SelectedYearTo
		{
			get
			{
				return _selectedYearTo;
			}
			set
			{
				if(value != null && _selectedYearTo?.Id != value.Id)
				{
					periodData.SetYearTo(value.Id);
				}
				SetProperty(ref _selectedYearTo, value);
			}
		}
#endregion

#region command
		ICommand prevPeriod;
		ICommand nextPeriod;
		/// <summary>
		/// When the start year is already the lowest listed year, the year before it is added first
		/// so the picker can show the new period. Example: firstYear 2014 and DateFrom in 2014
		/// inserts 2013 at index 0.
		/// </summary>
		public ICommand PrevPeriod => prevPeriod ?? (prevPeriod = new Command(() =>
		{
			if (periodData.DateFrom.Year == firstYear)
			{
				firstYear--;
				_yearItems.Insert(0, new IdNamePair2 { Id = firstYear, Name = firstYear.ToString() });
				OnPropertyChanged(nameof(YearItems));
			}
			// Remembers the type so the type notifications are raised only if stepping changed it.
			var pt = periodData.PeriodType;

			periodData.PrevPeriod();
			if(pt != periodData.PeriodType)
			{
				UpdatePeriodType();
			}
			DateChanged();
		}));
		
		public ICommand NextPeriod => nextPeriod ?? (nextPeriod = new Command(() =>
		{
			if (periodData.DateTo.Year == lastYear)
			{
				lastYear++;
				_yearItems.Add(new IdNamePair2 { Id = lastYear, Name = lastYear.ToString() });
				OnPropertyChanged(nameof(YearItems));
			}
			
			var pt = periodData.PeriodType;

			periodData.NextPeriod();
			if(pt != periodData.PeriodType)
			{
				UpdatePeriodType();
			}
			DateChanged();
		}));
#endregion
		/// <summary>
		/// On an invalid range, an information popup is shown and the page stays open; otherwise
		/// the page is popped and then PeriodChanged is invoked.
		/// </summary>
		public void Save()
		{
			if (!CheckIfCanSaveObject())
			{
				Common.AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_DateFromTo, "Zamknij");
				return;
			}
			NavigationPopModalAsync();
			PeriodChanged?.Invoke(periodData);
		}

        /// <summary>
        /// A range is valid when DateFrom &lt;= DateTo. As a side effect, a valid FromTo range that
        /// covers a single unit of its period is turned into Particular, for example Month from 1
        /// March to 31 March of one year. No notification is raised for this change.
        /// </summary>
        protected bool CheckIfCanSaveObject()
        {
			var result = periodData.DateFrom <= periodData.DateTo;
			if (result && periodData.PeriodType == ePeriodType.FromTo) {
				switch (periodData.Period)
				{
					case ePeriod.Day:
						if(
							periodData.DateFrom.Year == periodData.DateTo.Year
							&& periodData.DateFrom.Month == periodData.DateTo.Month
							&& periodData.DateFrom.Day == periodData.DateTo.Day
						) periodData.PeriodType = ePeriodType.Particular;
                        break;
					case Common.Tools.ePeriod.Month:
						if(
							periodData.DateFrom.Year == periodData.DateTo.Year
							&& periodData.DateFrom.Month == periodData.DateTo.Month
						) periodData.PeriodType = ePeriodType.Particular;
                        break;
					case Common.Tools.ePeriod.Year:
						if(
							periodData.DateFrom.Year == periodData.DateTo.Year
						) periodData.PeriodType = ePeriodType.Particular;
                        break;
					default:
						break;
				}
			}
			return result;
        }
	}
}
