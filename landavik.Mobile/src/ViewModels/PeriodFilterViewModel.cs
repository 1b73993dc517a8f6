/*
 * Backs the period filter bar. It keeps the current PeriodData, loads it from parameters, and
 * saves every change as JSON in the FilterPeriodSelected parameter. It also exposes the period
 * text and a colour that highlights a period containing today. Moving forward or back, or picking
 * a period on a modal page, updates the stored value and passes the new period to
 * PeriodFilterChangedCommand.
 */
using System;
using System.Windows.Input;
using evsaNor.Repository.Repositories.ParamRepository;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Tools;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class PeriodFilterViewModel : BaseViewModel
    {
        readonly IParamManager _paramManager;
        private PeriodData _period;

        private ICommand moveCommand;
        private ICommand dateTapCommand;

        public PeriodFilterViewModel(INavigation nav) : base(nav)
        {
            _paramManager = AFContainer.ParamManager;
            _period = new PeriodData();
        }

        /// <summary>
        /// Replaces the period with the stored one and refreshes both bound values. Until it is
        /// called, a default PeriodData from the constructor is used.
        /// </summary>
        public void ReadSettings()
        {
            _period = _paramManager.GetPeriodData();
            OnPropertyChanged(nameof(DateText));
            OnPropertyChanged(nameof(DateColor));
        }

        private void SaveSettings()
        {
            var res = JsonConvert.SerializeObject(_period);
            _paramManager.SetParamString(eParam.FilterPeriodSelected, res);

            OnPropertyChanged(nameof(DateText));
            OnPropertyChanged(nameof(DateColor));
        }

        public string DateText => _period?.GetText();
        /// <summary>
        /// Returns the Primary colour when now falls within DateFrom to DateTo, both ends included,
        /// and LightText otherwise or when no period is set.
        /// </summary>
        public Color DateColor
        {
            get
            {
                Color color = (Color)Application.Current.Resources["LightText"];
                var now = DateTime.Now;
                if (_period != null && _period.DateFrom <= now && now <= _period.DateTo)
                {
                    color = (Color)Application.Current.Resources["Primary"];
                }

                return color;
            }
        }

        #region Commands
        /// <summary>
        /// Set by the owner of the filter. It is run with the new period after every change and is
        /// skipped when null.
        /// </summary>
        public ICommand PeriodFilterChangedCommand { get; set; }

        public ICommand MoveCommand
        {
            get
            {
                if (moveCommand == null)
                {
                    moveCommand = new Command((arg) =>
                    {
                        // The command parameter "1" moves to the next period. Any other value
                        // moves to the previous one. The dates are then recomputed before saving.
                        if ((string)arg == "1")
                        {
                            _period.NextPeriod();
                        }
                        else
                        {
                            _period.PrevPeriod();
                        }

                        _period.UpdateDate();
                        SaveSettings();
                        PeriodFilterChangedCommand?.Execute(_period);
                    });
                }
                return moveCommand;
            }
        }

        public ICommand DateTapCommand
        {
            get
            {
                if (dateTapCommand == null)
                {
                    dateTapCommand = new Command(async () =>
                    {
                        var page = new PeriodPage(new InitParamBundle("Period", _period));
                        await NavigationPushModalAsync(new NavigationPage(page));
                        // The callback is attached once the modal page has been pushed. The chosen
                        // period then replaces the current one, is saved and is passed to
                        // PeriodFilterChangedCommand.
                        page.PeriodChanged = PeriodChanged;
                    });
                }
                return dateTapCommand;
            }
        }

        private void PeriodChanged(PeriodData period)
        {
            _period = period;
            SaveSettings();
            PeriodFilterChangedCommand?.Execute(period);
        }
        #endregion
    }
}
