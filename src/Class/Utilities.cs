using Android;
using Android.App;
using Android.Widget;
using System.IO;

namespace FastestInstaDp.Class
{
    public static class Utilities
    {
        public static string[] permissionGroup = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
        public static string AdsAppId = "ca-app-pub-3940256099942544~3347511713";
        // the app's folder on the phone's storage, where the search history is kept
        public static string DirectoryPath => Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "FastestInstaDp");
        public static string HistoryFile => Path.Combine(DirectoryPath, "history.json");
        // Instagram's address; the environment variable INSTAGRAM_URL points the app at another server
        public static string InstagramUrl => System.Environment.GetEnvironmentVariable("INSTAGRAM_URL") ?? "https://www.instagram.com/";

        public static void PrintMessage(string message, ToastLength length)
        {
            Toast.MakeText(Application.Context, message, length).Show();
        }
    }
}
