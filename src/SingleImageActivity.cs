/*
 * Shows one profile picture from a URL passed in the starting intent and lets the user save it to
 * shared external storage. OnCreate reads the "profileURL" and "username" extras, binds the views,
 * starts a downscaled load into the image view and wires the download icon to DownloadImage.
 * DownloadImage fetches the bytes, asks for storage permission if needed, picks an unused file
 * name under Pictures/InstaDp, writes the file and has the media scanner index it. The icon is
 * disabled while this runs and restored in finally.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Gms.Ads;
using System;
using System.IO;
using System.Net.Http;
using Android.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using FFImageLoading;
using Xamarin.Essentials;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using static FastestInstaDp.Class.Utilities;

namespace FastestInstaDp
{
    [Activity(Label = "SingleImageActivity", Theme = "@style/AppTheme",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SingleImageActivity : Activity
    {
        string profileURL;
        string username;
        ImageView imgSinglePic;
        ImageView imgDown;
        TextView lblDownload;
        InterstitialAd mInterstitialAd;

        [Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_singleimage);

            // The same URL feeds both the on-screen load and the download.
            profileURL = Intent.GetStringExtra("profileURL");
            // Used as the base of the saved file name.
            username = Intent.GetStringExtra("username");

            imgSinglePic = FindViewById<ImageView>(Resource.Id.imgSinglePic);
            imgDown = FindViewById<ImageView>(Resource.Id.imgDown);
            // Must run after imgSinglePic is bound, since the load targets that view.
            DisplayImage();

            imgDown.Click += (sender, e) =>
            {
                DownloadImage();
            };

            // DownloadImage reads this label only when the icon is clicked, after OnCreate has
            // returned, so binding it after the handler is wired still works.
            lblDownload = FindViewById<TextView>(Resource.Id.lblDownload);
        }

        private void DisplayImage()
        {
            // The image is decoded to at most 80% of the screen width on both sides; a 1080 px
            // wide display gives 864.
            int imgSize = (int)(DeviceDisplay.MainDisplayInfo.Width * 0.8);
            FFImageLoading.ImageService.Instance.LoadUrl(profileURL)
               .Retry(2, 200)                        
               .DownSample(imgSize, imgSize)
               .Into(imgSinglePic);
        }

        [Obsolete]
        async void DownloadImage()
        {
            try
            {
                imgDown.Enabled = false;
                lblDownload.Text = "Downloading...";
                HttpClient client = new HttpClient();
                // The whole image is held in memory, and any network error falls to the catch
                // block.
                var bytes = await client.GetByteArrayAsync(profileURL);

                string filePath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath
                    , "Pictures/InstaDp", username + ".jpg");
                
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                if (status != PermissionStatus.Granted)
                {
                    var execute = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                    // Only an explicit Denied result stops here; any other result goes on to the
                    // write.
                    if (execute == PermissionStatus.Denied)
                    {
                        PrintMessage("Requires Storage Permission", ToastLength.Long);                        
                        return;
                    }
                }

                if (!Directory.Exists(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Pictures")))
                {
                    Directory.CreateDirectory(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Pictures"));
                }

                if (!Directory.Exists(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Pictures/InstaDp")))
                {
                    Directory.CreateDirectory(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Pictures/InstaDp"));
                }
                
                int index = 0;
                // If "name.jpg" exists, the pre-increment tries "name_1.jpg", then "name_2.jpg",
                // and so on until a free name is found.
                while (System.IO.File.Exists(filePath))
                {
                    filePath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                            "Pictures/InstaDp", username + "_" + ++index + ".jpg");
                }

                using Java.IO.FileOutputStream fs = new Java.IO.FileOutputStream(filePath);
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                fs.Close();

                // Tell the media scanner about the new file so that it is
                // immediately available to the user.
                MediaScannerConnection.ScanFile(this, new string[] { filePath }, null, null);

                PrintMessage("Image Saved to Gallery", ToastLength.Long);
            }
            catch (Exception)
            {
                // Network, permission and file errors all show this same toast.
                PrintMessage("Download Failed.", ToastLength.Short);
            }
            finally
            {
                // Also runs after the early return on denial, so the icon is always re-enabled.
                imgDown.Enabled = true;
                lblDownload.Text = "Download";
            }
        }
    }
}
