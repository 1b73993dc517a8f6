/*
 * Maps a view name to its generated Android resource id, so callers can look up the login fields
 * by a string.
 */
using Android.Views.InputMethods;

namespace landavik.Mobile.Droid.Resources
{
    public static class ResourceTools
    {
        public static int GetResoutceId(string name)
        {
            switch (name)
            {
                case "LoginUserName": return landavik.Mobile.Droid.Resource.Id.LoginUserName;
                case "LoginUserPassword": return landavik.Mobile.Droid.Resource.Id.LoginUserPassword;
            }
            // Any name other than the two login fields gives -1, which callers must check before
            // using the id.
            return -1;
        }
    }
}
