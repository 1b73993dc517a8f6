/*
 * Shows popups through whichever Xamarin.Forms page is the application's main page at the moment
 * of the call. Alerts and action sheets are awaited, and the pressed button is mapped to the
 * matching callback or returned text. The progress dialog is shown by setting busy state on the
 * page's view model rather than opening a window.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using landavik.Common.ViewModels;
using landavik.Common.Resources;

namespace landavik.Common.Services
{
    /// <summary>
    /// Service to show popups
    /// </summary>
    public class PopupService : IPopupService
    {
        /// <summary>
        /// Evaluated on every access, so a popup always appears on the main page as it is when the
        /// popup is requested.
        /// </summary>
        public Page CurrentPage => Application.Current.MainPage;

        public void GetUserNamePasswordPopUp(Action<string[]> okAction, Action cancelAction)
        {
        }

        /// <summary>
        /// Because the method is async void, the caller continues at the first await. The callbacks
        /// run later, after the user closes the alert.
        /// </summary>
        public async void Show(string title, string message, string firstButtonText, Action firstButtonAction, string secondButtonText = "",
            Action secondButtonAction = null)
        {
            var result = true;
            // Without second button text a one-button alert is shown and result stays true, so
            // dismissing it runs firstButtonAction.
            if (string.IsNullOrEmpty(secondButtonText))
                await CurrentPage.DisplayAlert(title, message, firstButtonText);
            else
                result = await CurrentPage.DisplayAlert(title, message, firstButtonText, secondButtonText);

            // DisplayAlert returns true for the accept button, which here is the first button.
            if (result)
                firstButtonAction?.Invoke();
            else
                secondButtonAction?.Invoke();
        }

        public void ShowDatePicker(string title, string firstButtonText, string secondButtonText, Action<DateTime> firstButtonAction, Action secondButtonAction, DateTime currentTime)
        {
        }

        public async Task ShowInformation(string title, string message, string buttonText = "")
        {
            // A null or empty button text falls back to the localised OK text.
            if (string.IsNullOrEmpty(buttonText))
                buttonText = CommonResources.OKText;

            await CurrentPage.DisplayAlert(title, message, buttonText);
        }

        public Task ShowInformationWait(string title, string message, string buttonText = "")
        {
            return null;
        }

        public void ShowPeriod()
        {
        }

        public Action<string> ShowProgressDialog(string message, string buttonText = null, Action buttonAction = null, string button2Text = null, Action button2Action = null)
        {
            // Works only when the page's BindingContext is a BaseViewModel. Otherwise null is
            // returned, so callers must check before invoking the result.
            var vm = CurrentPage.BindingContext as BaseViewModel;
            if (vm == null) return null;

            vm.IsBusy = true;
            vm.ProgressText = message;

            // The returned closer ignores its string argument and only clears IsBusy. ProgressText
            // keeps the message.
            return p =>
            {
                vm.IsBusy = false;
            };
        }

        public void ShowTimePicker(Action<DateTime> action, DateTime currentTime)
        {
        }

        public async Task<string> ShowChoiceList(string title, string cancel, string destruction, params string[] buttons)
        {
            // Yields the text of the button the user tapped, as returned by DisplayActionSheet.
            return await CurrentPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
