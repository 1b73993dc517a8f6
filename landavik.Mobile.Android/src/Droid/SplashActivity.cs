/*
 * Shows a splash screen with the app version while the database is set up off the UI thread, then
 * opens the main activity. OnCreate sets the layout and version text. OnResume starts a background
 * task that runs SimulateStartup, which calls Global.Init with a DataBase folder under the app's
 * external files directory. On success it switches back to the UI thread to start MainActivity. On
 * any exception it shows an error dialog whose OK button ends the process.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using landavik.Common;
using evsaNor.DataAccess;

namespace landavik.Mobile.Droid
{
    /// <summary>
    /// NoHistory drops the splash from the back stack once MainActivity starts, and the listed
    /// configuration changes are handled without recreating the activity.
    /// </summary>
    [global::Android.App.Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.UiMode | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SplashActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_splash);
            FindViewById<TextView>(Resource.Id.appVersion).Text = $"Version {LANDAVIKGlobal.GetApplicationVersion()}";
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Delay rendering MainActivity
            Task startupWork = new Task(() =>
            {
                SimulateStartup();
            });
            // The task runs off the UI thread, so SimulateStartup must route all UI work through
            // RunOnUiThread.
            startupWork.Start();
        }

        /// <summary>
        /// Back is ignored so the user cannot leave while startup runs.
        /// </summary>
        public override void OnBackPressed() { }

        void SimulateStartup()
        {
            string sErr = String.Empty;

            try
            {
                Global.Init(GetDatabaseDir());
            }
            catch (Exception)
            {
                // The exception details are discarded, and only this fixed message reaches the
                // dialog.
                sErr = "Database initialization error.";
            }

            if (String.IsNullOrEmpty(sErr))
            {
                // Start main page when all is ok
                RunOnUiThread(() =>
                {
                    StartActivity(new Intent(global::Android.App.Application.Context, typeof(global::landavik.Mobile.Android.MainActivity)));
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    var alertDialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this).Create();
                    alertDialog.SetTitle("Error");
                    alertDialog.SetMessage(sErr);
                    alertDialog.SetButton((int)DialogButtonType.Positive, "OK", (sender, args) =>
                    {
                        // Exit ends the whole process, because the app does not go on without its
                        // database.
                        System.Environment.Exit(0);
                    });

                    alertDialog.Show();
                });
            }
        }

        string GetDatabaseDir()
        {
            string docFolder = Path.Combine(global::Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "DataBase");

            // The folder is created on first run so that Global.Init gets a path that exists.
            if (!Directory.Exists(docFolder))
            {
                Directory.CreateDirectory(docFolder);
            }

            return docFolder;
        }
    }
}
