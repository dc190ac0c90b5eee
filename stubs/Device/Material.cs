// Stand-in for Google.Android.Material (FloatingActionButton, Snackbar, Navigation): only the
// members that the app calls, run by the stand-in device.
using Android.Content;
using Android.Views;
using Android.Widget;
using Stubs;

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageView
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar
    {
        public const int LengthShort = -1;
        readonly string text;

        Snackbar(string text) => this.text = text;

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);

        /// <summary>
        /// Unlike the Material Snackbar, which adds an action button that calls the listener, this
        /// stub drops the action text and listener and returns itself.
        /// </summary>
        public Snackbar SetAction(string text, View.IOnClickListener listener) => this;

        public void Show() => Device.Current.Print("snackbar: " + text);
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : ViewGroup
    {
        internal readonly Menu Menu = new Menu();
        internal IOnNavigationItemSelectedListener Listener;

        public NavigationView(Context context) : base(context)
        {
        }

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => Listener = listener;

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem menuItem);
        }
    }
}
