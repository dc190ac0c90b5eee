// Stand-in: the plain Android device that the app runs on here. It creates the launcher activity
// and calls its lifecycle methods, runs the app's code on one looper thread, inflates the layouts
// and menus from the app's Resources/ folder, takes the user's touches and typing as lines of text
// and prints the screen and what the app shows as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;

namespace Stubs
{
    public class Device
    {
        internal static Device Current;
        static readonly Dictionary<string, Type> viewTypes = typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t)).ToDictionary(t => t.Name);
        internal readonly Context AppContext = new Context();
        internal bool StorageAllowed = true;
        internal int PendingLoads;
        readonly List<Activity> activities = new List<Activity>();
        readonly Looper looper = new Looper();
        readonly TextWriter output;
        readonly Assembly app;
        readonly string resources;
        // the app's resource ids, by kind ("id", "layout", "menu") and name
        readonly Dictionary<string, Dictionary<string, int>> ids;
        Dialog shownDialog;

        public Device(Assembly app, TextWriter output)
        {
            this.app = app;
            this.output = TextWriter.Synchronized(output);
            resources = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
            ids = app.GetTypes().First(t => t.Name == "Resource").GetNestedTypes().ToDictionary(t => t.Name.ToLowerInvariant(),
                t => t.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null)));
            Current = this;
        }

        /// <summary>Starts the activity marked MainLauncher = true.</summary>
        public void Launch()
        {
            var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => Create(new Intent(AppContext, main)));
            Settle();
        }

        /// <summary>Does what one line says, then waits until the app has finished reacting.
        /// False once no activity is left.</summary>
        public bool Do(string line)
        {
            var words = line.Trim().Split(' ', 2);
            Run(() => Act(words[0], words.Length > 1 ? words[1] : ""));
            Settle();
            return activities.Count > 0;
        }

        void Act(string verb, string rest)
        {
            var top = activities.Last();
            var target = rest.Split(' ', 2);
            switch (verb)
            {
                case "type":
                    ((TextView)Find(top, target[0])).Text = target.Length > 1 ? target[1] : "";
                    break;
                case "enter":
                    var box = Find(top, rest);
                    box.Key(KeyEventActions.Down, Keycode.Enter);
                    box.Key(KeyEventActions.Up, Keycode.Enter);
                    break;
                case "click":
                    Tap(Find(top, rest));
                    break;
                case "row":
                    Tap(Walk(top.ContentView).OfType<RecyclerView>().First().Children[int.Parse(rest)]);
                    break;
                case "drawer":
                    Walk(top.ContentView).OfType<DrawerLayout>().First().Open = true;
                    break;
                case "nav":
                    var navigation = Walk(top.ContentView).OfType<NavigationView>().First();
                    navigation.Listener.OnNavigationItemSelected(navigation.Menu.Items.First(i => i.ItemId == ids["id"][rest]));
                    break;
                case "back":
                    top.OnBackPressed();
                    break;
                case "button":
                    var dialog = shownDialog ?? throw new InvalidOperationException("no dialog is shown");
                    shownDialog = null;
                    dialog.Buttons.First(b => b.Text == rest).Handler?.Invoke(dialog, new DialogClickEventArgs());
                    break;
                case "deny":
                case "allow":
                    StorageAllowed = verb == "allow";
                    break;
                case "screen":
                    Print("screen: " + top.GetType().Name);
                    PrintViews(top.ContentView);
                    break;
                default:
                    throw new ArgumentException("unknown line: " + verb);
            }
        }

        View Find(Activity activity, string id) => activity.FindViewById(ids["id"][id]) ?? throw new ArgumentException("no view " + id + " on the screen");

        static void Tap(View view)
        {
            if (view.Enabled)
            {
                view.PerformClick();
            }
        }

        static IEnumerable<View> Walk(View view) => view is null ? Enumerable.Empty<View>()
            : new[] { view }.Concat(view is ViewGroup group ? group.Children.SelectMany(Walk) : Enumerable.Empty<View>());

        // Runs work on the looper and waits for it; its exception is thrown here.
        void Run(Action work)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            looper.Post(_ =>
            {
                try
                {
                    work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            done.Task.GetAwaiter().GetResult();
        }

        // Lays the screens out until nothing is queued, no picture is loading and no view is
        // disabled (the app disables its buttons while their requests run); at most 30 s.
        void Settle()
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            bool idle = false;
            while (!idle && DateTime.UtcNow < until)
            {
                Thread.Sleep(10);
                Run(() =>
                {
                    var views = activities.SelectMany(a => Walk(a.ContentView)).ToList();
                    views.OfType<RecyclerView>().ToList().ForEach(list => list.Layout());
                    idle = looper.Queued == 0 && PendingLoads == 0 && views.All(v => v.Enabled);
                });
            }
        }

        internal void Post(Action work) => looper.Post(_ => work(), null);

        internal void Print(string line) => output.WriteLine(line);

        internal void StartActivity(Intent intent)
        {
            // An intent without a component is printed rather than resolved, so nothing opens and
            // nothing throws, where Android raises ActivityNotFoundException when no app can
            // handle it.
            if (intent.Component is null)
            {
                Print("view: " + intent.Data);
                return;
            }
            Print(string.Join(" ", intent.Extras.Select(e => e.Key + "=" + e.Value).Prepend("start: " + intent.Component.Name)));
            Post(() => Create(intent));
        }

        void Create(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activities.Add(activity);
            activity.Create();
        }

        internal void Finish(Activity activity)
        {
            // The activity is only dropped from the list; no OnPause, OnStop or OnDestroy runs,
            // unlike Android.
            activities.Remove(activity);
            Print("finish: " + activity.GetType().Name);
        }

        internal void Show(Dialog dialog)
        {
            // Only one dialog is remembered: showing another replaces it, where Android would keep
            // both on screen.
            shownDialog = dialog;
            Print("dialog: " + string.Join(" | ", dialog.Buttons.Select(b => b.Text).Prepend(dialog.Message).Prepend(dialog.Title)));
        }

        internal View Inflate(int layout, Context context) => Build(XElement.Load(ResourceFile("layout", ids["layout"].First(p => p.Value == layout).Key)), context);

        internal void InflateMenu(int menu, IMenu into) => InflateMenu(ids["menu"].First(p => p.Value == menu).Key, (Menu)into);

        void InflateMenu(string name, Menu into)
        {
            foreach (var item in XElement.Load(ResourceFile("menu", name)).Descendants("item"))
            {
                into.Items.Add(new MenuItem(ResourceId(item)));
            }
        }

        string ResourceFile(string kind, string name) => Path.Combine(resources, kind, name + ".xml");

        static string Attribute(XElement element, string name) => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        // "@+id/name" gives Resource.Id.name
        int ResourceId(XElement element) => Attribute(element, "id") is string id ? ids["id"][id.Split('/')[1]] : 0;

        View Build(XElement element, Context context)
        {
            // An element name that matches no view type here becomes a plain ViewGroup or View,
            // where Android's inflater throws an InflateException for an unknown class.
            var type = viewTypes.GetValueOrDefault(element.Name.LocalName.Split('.').Last()) ?? (element.HasElements ? typeof(ViewGroup) : typeof(View));
            var view = (View)Activator.CreateInstance(type, context);
            view.Id = ResourceId(element);
            // Of a layout's attributes only id, visibility, text and, on a NavigationView, menu
            // are read; sizes, margins and styles are dropped.
            view.Visibility = Attribute(element, "visibility") switch
            {
                "invisible" => ViewStates.Invisible,
                "gone" => ViewStates.Gone,
                _ => ViewStates.Visible
            };
            if (view is TextView text)
            {
                text.Text = Attribute(element, "text") ?? "";
            }
            if (view is NavigationView navigation)
            {
                InflateMenu(Attribute(element, "menu").Split('/')[1], navigation.Menu);
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).Children.Add(Build(child, context));
            }
            return view;
        }

        void PrintViews(View view)
        {
            if (view.Id != 0)
            {
                Print(Describe(view));
            }
            if (view is RecyclerView list)
            {
                for (int row = 0; row < list.Children.Count; row++)
                {
                    Print($"row {row}: " + string.Join(" | ", Walk(list.Children[row]).Where(v => v.Id != 0).Select(Describe)));
                }
            }
            else if (view is ViewGroup group)
            {
                group.Children.ForEach(PrintViews);
            }
        }

        string Describe(View view)
        {
            var words = new List<string> { ids["id"].First(p => p.Value == view.Id).Key, view.GetType().Name };
            if (view is TextView text)
            {
                words.Add("\"" + text.Text + "\"");
            }
            if (view.Visibility != ViewStates.Visible)
            {
                words.Add("hidden");
            }
            if (!view.Enabled)
            {
                words.Add("disabled");
            }
            if (view is DrawerLayout { Open: true })
            {
                words.Add("open");
            }
            if (view is ImageView { ImageBytes: not null } image)
            {
                words.Add($"image={image.ImageUrl} {image.ImageBytes.Length} bytes");
            }
            return string.Join(" ", words);
        }
    }

    // The main thread's looper: the app's code runs here, one piece after another.
    class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public Looper()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        // on a phone the app would crash here
                        Console.Error.WriteLine(e);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        internal int Queued => queue.Count;

        /// <summary>
        /// Work always goes to the back of the queue at once; there is no delayed posting or
        /// posting to the front as Android's Handler offers.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
    }

    class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
    }

    class MenuItem : IMenuItem
    {
        public MenuItem(int itemId) => ItemId = itemId;

        public int ItemId { get; }

        // a checked item would only be drawn highlighted
        public IMenuItem SetChecked(bool @checked) => this;

        public IMenuItem SetCheckable(bool checkable) => this;
    }
}
