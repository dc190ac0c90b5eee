// Stand-in for the Android platform (Android.App, .Content, .Content.PM, .OS, .Runtime, .Views,
// .Graphics.Drawables, .Widget, .Net, .Media, Android.Manifest, Java.IO): only the members that
// the app calls, run by the stand-in device of Device.cs. Nothing is drawn or measured.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Stubs;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application
    {
        public static Context Context => Device.Current.AppContext;
    }

    public class Activity : Context
    {
        internal View ContentView;

        public Intent Intent { get; internal set; }

        public MenuInflater MenuInflater { get; } = new MenuInflater();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Only OnCreate, always with a null bundle, and then OnCreateOptionsMenu run, back to
        /// back; unlike Android, no OnStart, OnResume, OnPause or OnDestroy is ever called and the
        /// activity is never recreated.
        /// </summary>
        internal void Create()
        {
            OnCreate(null);
            OnCreateOptionsMenu(new Menu());
        }

        public void SetContentView(int layoutResID) => ContentView = Device.Current.Inflate(layoutResID, this);

        public View FindViewById(int id) => FindViewById<View>(id);

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Device.Current.Finish(this);

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var device = Device.Current;
            // No permission dialog appears: unlike Android, every requested permission gets the
            // same answer, taken from the device's setting when the request is made and delivered
            // in a later looper turn.
            var answer = device.StorageAllowed ? Permission.Granted : Permission.Denied;
            device.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => answer).ToArray()));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    public class Dialog
    {
        internal string Title;
        internal string Message;
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public void Show() => Device.Current.Show(this);
    }

    public class AlertDialog : Dialog
    {
        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            /// <summary>
            /// Android keeps one positive and one negative button and replaces either on a second
            /// call; here both kinds go into one list in call order, so a repeated call adds
            /// another button.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, handler));
                return this;
            }

            /// <summary>
            /// Each call hands back the same dialog object, where Android's builder makes a new
            /// dialog each time.
            /// </summary>
            public AlertDialog Create() => dialog;

            public void Dispose()
            {
            }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public void StartActivity(Intent intent) => Device.Current.StartActivity(intent);
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        internal readonly string Action;
        internal readonly Type Component;
        internal Android.Net.Uri Data;
        internal readonly Dictionary<string, string> Extras = new Dictionary<string, string>();

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, Type type) => Component = type;

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.GetValueOrDefault(name);

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        // the device's storage: the folder that EXTERNAL_STORAGE names
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? "/sdcard");
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Enter = 66
    }

    public class KeyEvent
    {
        internal KeyEvent(KeyEventActions action) => Action = action;

        public KeyEventActions Action { get; }
    }

    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
    }

    public class MenuInflater
    {
        public void Inflate(int menuRes, IMenu menu) => Device.Current.InflateMenu(menuRes, menu);
    }

    public class LayoutInflater
    {
        readonly Context context;

        LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Root and attachToRoot are ignored, so the view is never added to root, unlike Android
        /// when attachToRoot is true.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Device.Current.Inflate(resource, context);
    }

    public class View
    {
        internal int Id;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;

        public event EventHandler Click;
        public event EventHandler LongClick;
        public event EventHandler<KeyEventArgs> KeyPress;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal bool Key(KeyEventActions action, Keycode keyCode)
        {
            var args = new KeyEventArgs(new KeyEvent(action), keyCode);
            KeyPress?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>
        /// A view of another type gives null here, where Xamarin.Android's cast throws
        /// InvalidCastException.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => Find(id) as T;

        internal virtual View Find(int id) => Id == id ? this : null;

        public interface IOnClickListener
        {
        }

        public class KeyEventArgs : EventArgs
        {
            internal KeyEventArgs(KeyEvent e, Keycode keyCode)
            {
                Event = e;
                KeyCode = keyCode;
            }

            public bool Handled { get; set; }
            public KeyEvent Event { get; }
            public Keycode KeyCode { get; }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public virtual void RemoveAllViews() => Children.Clear();

        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        // the picture that the image loader put in, as fetched
        internal string ImageUrl;
        internal byte[] ImageBytes;

        public ImageView(Context context) : base(context)
        {
        }

        // only the empty picture is ever set, which clears what the loader put in
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            ImageUrl = null;
            ImageBytes = null;
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }
    }

    public class Toast
    {
        readonly string text;

        Toast(string text) => this.text = text;

        /// <summary>
        /// The context and duration are ignored; Show prints the text at once instead of displaying
        /// it for a time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Device.Current.Print("toast: " + text);
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString) => this.uriString = uriString;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.Media
{
    public class MediaScannerConnection
    {
        // the device keeps no media index; it prints what it is told to add
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            // The callback is never called, unlike Android, which reports each scanned path to it.
            Device.Current.Print("scan: " + string.Join(" ", paths));
        }

        public interface IOnScanCompletedListener
        {
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) => Path = path;

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }

    public class FileOutputStream : IDisposable
    {
        readonly System.IO.FileStream stream;

        public FileOutputStream(string name) => stream = new System.IO.FileStream(name, System.IO.FileMode.Create);

        public void Write(byte[] buffer, int byteOffset, int byteCount) => stream.Write(buffer, byteOffset, byteCount);

        public void Flush() => stream.Flush();

        public void Close() => stream.Close();

        public void Dispose() => stream.Dispose();
    }
}
