// Stand-ins for FFImageLoading (the image loader: it fetches the picture over HTTP into the
// ImageView; nothing is decoded or drawn), Plugin.Permissions (it answers as the device's user
// has said) and Xamarin.Essentials (share sheet, display size and platform hooks): only the
// members that the app calls, run by the stand-in device.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Plugin.Permissions.Abstractions;
using Stubs;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);
    }

    public class TaskParameter
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        int retries;
        int retryDelay;

        internal TaskParameter(string url) => this.url = url;

        public TaskParameter Retry(int repeat, int millisecondDelay)
        {
            retries = repeat;
            retryDelay = millisecondDelay;
            return this;
        }

        // nothing is decoded here, so there is nothing to scale down
        public TaskParameter DownSample(int width, int height) => this;

        public async void Into(ImageView imageView)
        {
            var device = Device.Current;
            device.PendingLoads++;
            try
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        imageView.ImageBytes = await client.GetByteArrayAsync(url);
                        imageView.ImageUrl = url;
                        return;
                    }
                    catch (Exception) when (attempt < retries)
                    {
                        await Task.Delay(retryDelay);
                    }
                }
            }
            catch (Exception)
            {
                // a picture that can't be had leaves the view empty
            }
            finally
            {
                device.PendingLoads--;
            }
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public class StoragePermission
    {
    }

    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() => Answer();

        public Task<PermissionStatus> RequestPermissionAsync<T>() => Answer();

        static Task<PermissionStatus> Answer() => Task.FromResult(Device.Current.StorageAllowed ? PermissionStatus.Granted : PermissionStatus.Denied);
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }
        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Device.Current.Print("share: " + request.Title + " " + request.Uri);
            return Task.CompletedTask;
        }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080);
    }

    public readonly struct DisplayInfo
    {
        internal DisplayInfo(double width) => Width = width;

        public double Width { get; }
    }
}
