/*
 * Gives shared code a picture folder in app-specific external storage and opens an image in
 * another app. OpenGaleryApplication wraps the file path in a FileProvider content URI and starts
 * a view intent that grants read access to it.
 */
using System;
using System.IO;
using static Android.App.Application;
using Android.OS;
using Android.Provider;
using Android.Net;
using Android.Content;

namespace landavik.Mobile.Android.Services
{
    public class AndroidPicturesService : landavik.Common.Services.IPicturesService
    {
        public string GetPictureDir()
        {
            return Path.Combine(global::Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "Pictures");
        }

        public void OpenGaleryApplication(string path)
        {
            var context = global::Android.App.Application.Context;
            Intent intent = new Intent(Intent.ActionView);
            Java.IO.File file = new Java.IO.File(path);
            // GetUriForFile throws if the file lies outside the directories that the provider with
            // this authority exposes.
            global::Android.Net.Uri contentUri=AndroidX.Core.Content.FileProvider.GetUriForFile(context, "com.dorrifen.garbelia.fileprovider", file);
            intent.SetDataAndType(contentUri, "image/*");
            // NewTask is required because the intent is started from the application context
            // rather than from an activity.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission|ActivityFlags.NewTask|ActivityFlags.NewDocument);
            context.StartActivity(intent);
        }
    }
}
