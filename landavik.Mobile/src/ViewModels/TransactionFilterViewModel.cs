/*
 * Edits a transaction filter. Each bound property keeps its own field and also writes the same
 * value into the TransactionFilterInfo held in filter. InitializeData sets the visibility
 * switches, then either takes a filter passed as FilterInfo and copies its values in through
 * BindFilter, or creates a new one and resets it with OnClear. Selection pages opened by
 * TripleDotTapCommand send a chosen entity's name back into the matching text property. OkCommand
 * passes filter to FilterChanged and pops the page; CloseCommand only pops, so edits already
 * written into filter stay there.
 */
using System;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.ExtensionMethods;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.Services;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
	public class TransactionFilterViewModel : BaseViewModel
	{
		/// <summary>
		/// Read only in InitializeData, for the planning and contractor switches.
		/// </summary>
		readonly IParamManager _paramManager;
		private TransactionFilterInfo filter;
		/// <summary>
		/// Invoked by OkCommand with the edited filter; skipped when nothing is attached.
		/// </summary>
		public Action<TransactionFilterInfo> FilterChanged;

		bool _transactionsVisible;
		public bool TransactionsVisible
		{
			get { return _transactionsVisible; }
			set { SetProperty(ref _transactionsVisible, value); }
		}

		bool _planVisible;
		public bool PlanVisible
		{
			get { return _planVisible; }
			set { SetProperty(ref _planVisible, value); }
		}

		bool isPlan;
		public bool IsPlan
		{
			get
			{
				return isPlan;
			}
			set
			{
                // At least one of IsPlan and IsExecuted must stay true. Turning this off while
                // IsExecuted is already off is refused: the field stays true, but a change
                // notification is still raised so the bound control reads the true value back.
                if (!value && !isExecuted)
                {
                    OnPropertyChanged();
                    return;
                }
                if (filter != null)
                    filter.IsPlan = value;
                SetProperty(ref isPlan, value);
            }
		}

		bool isExecuted;
		public bool IsExecuted
		{
			get
			{
				return isExecuted;
			}
			set
			{
                // Same rule as IsPlan, seen from the other flag.
                if (!value && !isPlan)
                {
                    OnPropertyChanged();
                    return;
                }
                if (filter != null)
                    filter.IsExecuted = value;
                SetProperty(ref isExecuted, value);
            }
		}

		decimal? amountFrom;
		public decimal? AmountFrom
		{
			get
			{
				return amountFrom;
			}
			set
			{
				// Unlike the text setters, this one writes into filter with no null check, so
				// filter must already be assigned. InitializeData assigns it before BindFilter or
				// OnClear reach this setter.
				filter.AmountFrom = value;
				SetProperty(ref amountFrom, value);
				// The string form is refreshed too, so a value set in code, as in BindFilter or
				// OnClear, shows in the box.
				OnPropertyChanged(nameof(AmountFromString));
			}
		}

		public string AmountFromString
		{
			get
			{
				// Null shows as empty. Other values use "F" formatting, e.g. 100 becomes 100.00
				// when the culture default is two digits.
				if (!amountFrom.HasValue)
					return string.Empty;
				return amountFrom.Value.ToString("F");
			}
			set
			{
				// Typed text updates the field and filter only; no notification is raised for
				// AmountFrom or for this string.
				amountFrom = value.ToDecimal();
				filter.AmountFrom = amountFrom;
			}
		}

		decimal? amountTo;
		public decimal? AmountTo
		{
			get
			{
				return amountTo;
			}
			set
			{
				filter.AmountTo = value;
				SetProperty(ref amountTo, value);
				OnPropertyChanged(nameof(AmountToString));
			}
		}

		public string AmountToString
		{
			get
			{
				if (!amountTo.HasValue)
					return string.Empty;
				return amountTo.Value.ToString("F");
			}
			set
			{
				// Same as AmountFromString: the field and filter are updated, with no
				// notifications.
				amountTo = value.ToDecimal();
				filter.AmountTo = amountTo;
			}
		}											

		bool contractorVisible;

		public bool ContractorVisible
		{
			get
			{
				return contractorVisible;
			}
			set
			{
				SetProperty(ref contractorVisible, value);
			}
		}	

		string contractorName;
		public string ContractorName
		{
			get { return contractorName; }
			set
			{
                // While filter is null, the text setters skip the filter write but still store and
                // notify the local value.
                if (filter != null)
                    filter.ContractorName = value;
				SetProperty(ref contractorName, value);
			}
		}

		string accountName;
		public string AccountName
		{
			get { return accountName; }
			set
			{				
				if (filter != null)
					filter.AccountName = value;
				SetProperty(ref accountName, value);
			}
		}

		string categoryName;
		public string CategoryName
		{
			get { return categoryName; }
			set
			{
                if (filter != null)
                    filter.CategoryName = value;
				SetProperty(ref categoryName, value);
			}
		}

		string subCategoryName;
		public string SubCategoryName
		{
			get { return subCategoryName; }
			set
			{
                if (filter != null)
                    filter.SubCategoryName = value;
                SetProperty(ref subCategoryName, value);
			}
		}

		string comments;
		public string Comments
		{
			get { return comments; }
			set
			{
                if (filter != null)
                    filter.Comments = value;
                SetProperty(ref comments, value);
			}
		}

		string markers;
		public string Markers
		{
			get { return markers; }
			set
			{
                if (filter != null)
                    filter.Markers = value;				
			    SetProperty(ref markers, value);
			}
		}

		bool isIncomes;
		public bool IsIncomes
		{
			get
			{
				return isIncomes;
			}
			set
			{
                // At least one of IsIncomes, IsExpences and IsTransactions must stay on. A refused
                // switch-off shows an information popup that is not awaited, keeps the field true
                // and re-raises the notification so the control shows it as on again.
                if (!value && !isExpences && !isTransactions)
                {
                    AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_DisableAllOperations, AppResources.Close);
                    OnPropertyChanged();
                    return;
                }
                if (filter != null)
                    filter.IsIncomes = value;
                SetProperty(ref isIncomes, value);
            }
		}

		bool isExpences;
		public bool IsExpences
		{
			get
			{
				return isExpences;
			}
			set
			{
                // Same three-way rule as IsIncomes.
                if (!value && !isIncomes && !isTransactions)
                {
                    AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_DisableAllOperations, AppResources.Close);
                    OnPropertyChanged();
                    return;
                }
                if (filter != null)
                    filter.IsExpences = value;
                SetProperty(ref isExpences, value);
            }
		}

		bool isTransactions;
		public bool IsTransactions
		{
			get
			{
				return isTransactions;
			}
			set
			{
                // Same three-way rule as IsIncomes.
                if (!value && !isIncomes && !isExpences)
                {
                    AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_DisableAllOperations, AppResources.Close);
                    OnPropertyChanged();
                    return;
                }
                if (filter != null)
                    filter.IsTransactions = value;
                SetProperty(ref isTransactions, value);
            }
		}

		public TransactionFilterViewModel()
		{
			_paramManager = AFContainer.ParamManager;
		}

		protected override void InitializeData(InitParamBundle parameters)
		{
			base.InitializeData(parameters);

			// TransactionsView comes from the caller's bundle, while the planning and contractor
			// switches follow the app parameters.
			TransactionsVisible = parameters.GetBool("TransactionsView");
			PlanVisible = _paramManager.GetParamBool(eParam.PlanningEnabled);
			ContractorVisible = _paramManager.GetParamBool(eParam.ContractorsEnabled);

			// A FilterInfo value of any other type is treated like a missing one, which gives a
			// new filter with default values.
			if(parameters.TryGetValue("FilterInfo",out var val))
			{
				if(val is TransactionFilterInfo filterInfo)
				{
					this.filter = filterInfo;
					BindFilter();
					return;
				}
			}
			// filter is assigned before OnClear because the amount setters write into it without a
			// null check.
			this.filter = new TransactionFilterInfo();
			OnClear();
		}

		private void BindFilter()
		{
			if (filter == null)
				return;

			// Each assignment goes through its setter, which writes the same value back into
			// filter and notifies the view.
			AmountFrom = filter.AmountFrom;
			AmountTo = filter.AmountTo;
			AccountName = filter.AccountName;
			CategoryName = filter.CategoryName;
			Comments = filter.Comments;
			ContractorName = filter.ContractorName;
			SubCategoryName = filter.SubCategoryName;
			Markers = filter.Markers;
			// Flags are copied straight into the fields, so the setters' all-off guards do not
			// run against the view model's initial values, and the view model mirrors the filter.
			isPlan = filter.IsPlan;
			isExecuted = filter.IsExecuted;
			isExpences = filter.IsExpences;
			isIncomes = filter.IsIncomes;
			isTransactions = filter.IsTransactions;
			OnPropertyChanged(nameof(IsPlan));
			OnPropertyChanged(nameof(IsExecuted));
			OnPropertyChanged(nameof(IsExpences));
			OnPropertyChanged(nameof(IsIncomes));
			OnPropertyChanged(nameof(IsTransactions));
		}

		private void OnClear()
		{
			// Resets to no amount limits, empty texts and every flag on. Flags are only set to
			// true here, so the all-off guards and their popups never fire. Chained assignments
			// run right to left, e.g. IsExecuted is set before IsPlan.
			AmountFrom = AmountTo = null;
			AccountName = CategoryName = Comments = ContractorName = SubCategoryName = Markers = string.Empty;
			IsPlan = IsExecuted = true;
			IsExpences = IsIncomes = IsTransactions = true;
		}

		async void OnTripleDotTap(string arg)
		{
			// Every selection page gets AddVisible set to false.
			var bundle = new InitParamBundle("AddVisible", false);
			// The command parameter picks the page: ACC, CAT, SCAT, CONTR or MARK. Any other
			// string opens nothing.
			switch (arg)
                {
				case("ACC"):
					var accPage = new AccountsSelectionPage(bundle);
			        await NavigationPushAsync(accPage);
					// The callback is attached once the push has completed. On selection it writes
					// the entity's Name into the matching text property, which passes it on to
					// filter.
					accPage.SelectEntityAction = this.SelectAccountAction;
					break;
			
				case("CAT"):
					var catPage = new CategoriesSelectionPage(bundle);
                    await NavigationPushAsync(catPage);
					catPage.SelectEntityAction = this.SelectCategoryAction;
					break;
			
				case("SCAT"):
					var subCatPage = new SubCategoriesSelectionPage(bundle);
                    await NavigationPushAsync(subCatPage);
                    subCatPage.SelectEntityAction = this.SelectSubCategoryAction;
					break;
			
				case("CONTR"):
					var contractorPage = new ContractorSelectionPage(bundle);
                    await NavigationPushAsync(contractorPage);
                    contractorPage.SelectEntityAction = this.SelectContractorAction;
					break;
			
				case("MARK"):
					var markerElemPage = new MarkerElemSelectionPage(bundle);
                    await NavigationPushAsync(markerElemPage);
                    markerElemPage.SelectEntityAction = this.SelectMarkerElemAction;
					break;
			}
		}

		private void SelectAccountAction(AccountEntity account)
		{
			AccountName = account.Name;
		}

		private void SelectCategoryAction(CategoryEntity category)
		{
			CategoryName = category.Name;
		}

		private void SelectSubCategoryAction(SubCategoryEntity category)
		{
			SubCategoryName = category.Name;
		}

		private void SelectContractorAction(ContractorEntity contractor)
		{
			ContractorName = contractor.Name;
		}

		private void SelectMarkerElemAction(MarkerElemEntity markerElem)
		{
			// A chosen marker replaces the whole Markers text rather than being added to it.
			Markers = markerElem.Name;
		}

		public ICommand tripleDotTapCommand;
		/// <summary>
		/// Each command is created on first read and cached in its backing field.
		/// </summary>
		public ICommand TripleDotTapCommand => tripleDotTapCommand ?? (tripleDotTapCommand = new Command<string>(OnTripleDotTap));

		public ICommand okCommand;
		public ICommand OkCommand => okCommand ?? (okCommand = new Command(async () =>
		{
			// The filter handed over already holds every edit, because the setters wrote into it
			// as they ran.
			FilterChanged?.Invoke(filter);
			await NavigationPopAsync();
		}));

		public ICommand clearCommand;
		public ICommand ClearCommand => clearCommand ?? (clearCommand = new Command(OnClear));

		public ICommand closeCommand;
		public ICommand CloseCommand => closeCommand ?? (closeCommand = new Command(async () =>
		{
			await NavigationPopAsync();
		}));
 	}
}
