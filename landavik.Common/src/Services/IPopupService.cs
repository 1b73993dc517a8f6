/*
 * Platform contract for modal UI shown over the current Xamarin.Forms page: button dialogs,
 * information messages, date and time pickers, progress dialogs, a user name and password prompt,
 * and choice lists.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace landavik.Common.Services
{
    public interface IPopupService
    {
        Page CurrentPage { get; }
        /// <summary>
        /// Only the first button is required; the second button's text and action both default to
        /// null.
        /// </summary>
        void Show(string title, string message, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null);
        Task ShowInformation(string title, string message, string buttonText = "");
        Task ShowInformationWait(string title, string message, string buttonText = "");
        void ShowDatePicker(string title, string firstButtonText, string secondButtonText, Action<DateTime> firstButtonAction, Action secondButtonAction, DateTime currentTime);
        void ShowTimePicker(Action<DateTime> action, DateTime currentTime);
        /// <summary>
        /// Returns a string-taking callback that the caller keeps after the dialog is shown.
        /// </summary>
        Action<string> ShowProgressDialog(string message, string buttonText = null, Action buttonAction = null, string button2Text = null, Action button2Action = null);
        /// <summary>
        /// okAction receives its input as a string array.
        /// </summary>
        void GetUserNamePasswordPopUp(System.Action<string[]> okAction, System.Action cancelAction);
        void ShowPeriod();
        Task<string> ShowChoiceList(string title, string cancel, string destruction, params string [] buttons);
    }
}
