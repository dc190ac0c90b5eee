// Stand-in for AndroidX (AppCompat.App, AppCompat.Widget, DrawerLayout.Widget, Core.View,
// RecyclerView.Widget): only the members that the app calls, run by the stand-in device.
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        // the toolbar stays where the layout put it; there is no separate action bar here
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
        }
    }

    public class ActionBarDrawerToggle : AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        // the toggle only animates the toolbar's icon, which is not drawn here
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
        }

        public void SyncState()
        {
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        internal bool Open;

        public DrawerLayout(Context context) : base(context)
        {
        }

        /// <summary>
        /// The listener is dropped, so it never hears of the drawer opening or closing, unlike
        /// AndroidX.
        /// </summary>
        public void AddDrawerListener(IDrawerListener listener)
        {
        }

        /// <summary>
        /// Gravity is ignored: one open flag answers for any edge, where AndroidX checks the drawer
        /// at that edge.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => Open;

        public void CloseDrawer(int gravity) => Open = false;

        public interface IDrawerListener
        {
        }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        Adapter bound;

        public RecyclerView(Context context) : base(context)
        {
        }

        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void SetAdapter(Adapter adapter) => this.adapter = adapter;

        public override void RemoveAllViews()
        {
            base.RemoveAllViews();
            bound = null;
        }

        // a layout pass: the rows are made and bound anew when the adapter or its count has changed
        internal void Layout()
        {
            if (adapter is null || (bound == adapter && Children.Count == adapter.ItemCount))
            {
                return;
            }
            RemoveAllViews();
            bound = adapter;
            // Unlike AndroidX, every row is created and bound at once, with no holder recycling.
            for (int position = 0; position < adapter.ItemCount; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, 0);
                holder.AdapterPosition = position;
                adapter.OnBindViewHolder(holder, position);
                Children.Add(holder.ItemView);
            }
        }

        public abstract class Adapter
        {
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
        }

        public abstract class ViewHolder
        {
            protected ViewHolder(View itemView) => ItemView = itemView;

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }
}
