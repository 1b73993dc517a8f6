/*
 * Drives a Xamarin.Forms page in two modes. In the first, ShowDialog shows a message with up to
 * two buttons and waits until one is pressed: it awaits a semaphore that the click handlers
 * release. In the second, the page shows an activity indicator, a progress bar and two message
 * labels. In that mode the range and position live in fields, and the setters marshal their UI
 * updates to the main thread. backgroundInfo carries the Progress method so that background work
 * can advance the bar and check cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Common.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SynchPage : LANDAVIKContentPageBase
	{
        /// <summary>
        /// Non-null only while ShowDialog is waiting. The click handlers swap it to null, so clicks
        /// in progress mode or repeated clicks leave it untouched.
        /// </summary>
        private SemaphoreSlim signal;
        private Action _firstButtonAction;
        private Action _secondButtonAction;

        public Tools.BackgroundInfo backgroundInfo;

        /// <summary>
        /// Progress maps ProgressCurr onto a 0..1 bar fraction across ProgressMin..ProgressMax, and
        /// advances by ProgressStep when called without a position.
        /// </summary>
        private int ProgressMin = 0;
        private int ProgressMax = 100;
        private int ProgressStep = 1;
        private int ProgressCurr = 0;

        public SynchPage()
        {
            InitializeComponent();
            // Passes this page's Progress method as a delegate, so whoever holds backgroundInfo
            // updates this page's bar.
            backgroundInfo = new Tools.BackgroundInfo() { Progress = Progress };
        }

        public async Task ShowDialog(string message1, string message2 = "", string firstButtonText = "",
                                     Action firstButtonAction = null, string secondButtonText = "", Action secondButtonAction = null)
        {
            // Hides the busy indicator while the page waits for a user choice.
            SetIndicatorStat(false);
            cMess1.Text = message1;
            cMess2.Text = message2;

            // The first button is always visible here, falling back to the Close resource text, so
            // the awaited dialog always has a way to complete.
            cButt1.Text = String.IsNullOrWhiteSpace(firstButtonText) ? landavik.Common.Resources.CommonResources.Close : firstButtonText;
            cButt1.IsVisible = true;
            _firstButtonAction = firstButtonAction;

            if (string.IsNullOrWhiteSpace(secondButtonText))
            {
                cButt2.IsVisible = false;
            }
            else
            {
                cButt2.Text = secondButtonText;
                _secondButtonAction = secondButtonAction;
                cButt2.IsVisible = true;
            }

            signal = new SemaphoreSlim(0, 1);
            // Completes only when Butt1_Clicked or Butt2_Clicked releases the semaphore; the
            // semaphore starts at zero with a maximum of one, and the click handlers take the field
            // before releasing, so only the first click releases it.
            await signal.WaitAsync();
            signal = null;
        }

        public void ShowProgressDialog(string message1, string message2, string firstButtonText = "",
                                       Action firstButtonAction = null, string secondButtonText = "", Action secondButtonAction = null)
        {
            // Returns at once without waiting. Unlike ShowDialog, either button, or both, is
            // hidden when its text is blank.
            Device.BeginInvokeOnMainThread(() =>
            {
                SetIndicatorStat(true);
                cMess1.Text = message1;
                cMess2.Text = message2;

                if (string.IsNullOrWhiteSpace(firstButtonText))
                {
                    cButt1.IsVisible = false;
                }
                else
                {
                    cButt1.Text = firstButtonText;
                    _firstButtonAction = firstButtonAction;
                    cButt1.IsVisible = true;
                }

                if (string.IsNullOrWhiteSpace(secondButtonText))
                {
                    cButt2.IsVisible = false;
                }
                else
                {
                    cButt2.Text = secondButtonText;
                    _secondButtonAction = secondButtonAction;
                    cButt2.IsVisible = true;
                }
            });
        }

        public void SetMessages1(string message1)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                cMess1.Text = message1;
            });
        }

        public void SetMessages2(string message2)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                cMess2.Text = message2;
            });
        }

        void SetIndicatorStat(bool bStat)
        {
            cIndicator.IsVisible = bStat;
            cIndicator.IsRunning = bStat;
            cIndicator.IsEnabled = bStat;
        }

        void Butt1_Clicked(object sender, object e)
        {
            // The action runs before the release, so a caller awaiting ShowDialog resumes after
            // it. Clearing the action afterwards makes it fire once per setup.
            _firstButtonAction?.Invoke();
            Interlocked.Exchange(ref signal, null)?.Release();
            _firstButtonAction = null;
        }

        void Butt2_Clicked(object sender, object e)
        {
            _secondButtonAction?.Invoke();
            Interlocked.Exchange(ref signal, null)?.Release();
            _secondButtonAction = null;
        }

        public bool IsCanceled 
        {
            get { return backgroundInfo.IsCanceled;
            }
        }

        public void SetCanceled()
        {
            backgroundInfo.SetCancel();
        }

        /// <summary>
        /// Stores the range, then makes the bar visible and draws the starting position through
        /// Progress.
        /// </summary>
        public void StartProgress(int min = 0, int max = 100, int step = 1, int curr = 0)
        {
            ProgressMin = min;
            ProgressMax = max;
            ProgressCurr = curr;
            ProgressStep = step;

            Device.BeginInvokeOnMainThread(() =>
            {
                cProgres.IsVisible = true;
            });
            Progress(curr);
        }

        /// <summary>
        /// Treats -1 as "not given". Any other min replaces ProgressMin, including 0, but max is
        /// taken only when positive. Without curr, the position advances by ProgressStep and is
        /// capped at ProgressMax. Example: range 0..200 with step 5 at position 100; Progress()
        /// moves to 105 and shows 105/200 = 0.525.
        /// </summary>
        public void Progress(int curr=-1, int min=-1, int max=-1, string msg1="", string msg2="")
        {
            if (min != -1)
            {
                ProgressMin = min;
            }
            if (max > 0)
            {
                ProgressMax = max;
            }

            if (curr == -1)
                ProgressCurr = ProgressCurr + ProgressStep;
            else
                ProgressCurr = curr;

            if (ProgressCurr > ProgressMax)
            {
                ProgressCurr = ProgressMax;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Casting to float before dividing keeps the fraction from truncating to 0 as
                // integer division would.
                cProgres.Progress = (float)(ProgressCurr - ProgressMin) / (ProgressMax - ProgressMin);
                // Empty texts leave the labels unchanged, so a call can update just the bar.
                if (!string.IsNullOrEmpty(msg1))
                {
                    cMess1.Text = msg1;
                }
                if (!string.IsNullOrEmpty(msg2))
                {
                    cMess2.Text = msg2;
                }
            });
        }

        /// <summary>
        /// Only hides the bar; the range fields keep their values until the next StartProgress.
        /// </summary>
        public void EndProgress()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                cProgres.IsVisible = false;
            });
        }
    }
}
