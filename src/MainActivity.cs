/*
 * Runs the app's one search screen: a user name typed into the box (sent with Enter or the button)
 * is fetched from Instagram as JSON, turned into an InstagramResponse and shown as cards, newest
 * first. Two lists hold the state. lstAllResponse is what the RecyclerView shows, and lstHistory
 * is what Savehistory writes to the history file after every search. The static isReversed flag
 * records whether lstAllResponse is currently newest first, and every method that reorders or
 * indexes that list checks it first. The drawer menu reloads or deletes the saved history, shares
 * a link or opens a page, and the floating button clears the shown results.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Navigation;
using AndroidX.RecyclerView.Widget;
using System.IO;
using Newtonsoft.Json;
using Android;
using FastestInstaDp.Model;
using System.Net.Http;
using FastestInstaDp.Class;
using static FastestInstaDp.Class.MainScreen;
using static FastestInstaDp.Class.Utilities;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using Xamarin.Essentials;
using System.Linq;

namespace FastestInstaDp
{
    [Activity(Theme = "@style/AppTheme.NoActionBar", MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity, NavigationView.IOnNavigationItemSelectedListener
    {
        Button btnSearch;
        EditText textBox;
        RecyclerView objRecycleView;
        ProgressBar progressBar;
        /// <summary>
        /// Results bound to the RecyclerView; the order flips between oldest first and newest
        /// first, and isReversed tracks which one it is in.
        /// </summary>
        List<InstagramResponse> lstAllResponse = new List<InstagramResponse>();
        /// <summary>
        /// Searches kept in the order they were added, oldest first; Savehistory persists this list
        /// and OnCreate seeds it from the history file.
        /// </summary>
        List<InstagramResponse> lstHistory = new List<InstagramResponse>();
        #region lifecycle methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials needs this call before Share or its permission handling is used;
            // OnRequestPermissionsResult below forwards to it.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // on page load 
            SetContentView(Resource.Layout.activity_main);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            FloatingActionButton fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Click += FabOnClick;
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            ActionBarDrawerToggle toggle = new ActionBarDrawerToggle(this, drawer, toolbar, Resource.String.navigation_drawer_open, Resource.String.navigation_drawer_close);
            drawer.AddDrawerListener(toggle);
            toggle.SyncState();
            NavigationView navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.SetNavigationItemSelectedListener(this);
            // to get permission for "external storage" - for the app to be able to access file to save image
            RequestPermissions(Utilities.permissionGroup, 0);
            // Must run before the click and key handlers are attached, because those handlers use
            // btnSearch and textBox, which are found here.
            GetAllViews();
            // GetFileContent may return null, so the check below keeps lstHistory usable for the
            // later Add and RemoveAll calls.
            lstHistory = GetFileContent();
            if (lstHistory is null)
            {
                lstHistory = new List<InstagramResponse>();
            }
            // The returned Task is not awaited here; HandleSearchClick catches its own exceptions
            // and re-enables the button in its finally block.
            btnSearch.Click += (sender, e) => { HandleSearchClick(); };
            HandleEnterKey();
            //setting up "advertisement"
            MobileAds.Initialize(Android.App.Application.Context, Utilities.AdsAppId);
            AdView mAdView = FindViewById<AdView>(Resource.Id.adView);
            AdRequest adRequest = new AdRequest.Builder().Build();
            mAdView.LoadAd(adRequest);
        }
        public override void OnBackPressed()
        {
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // A back press first closes an open drawer; the activity handles back normally only
            // when the drawer is already closed.
            if (drawer.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawer.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            return true;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }
        #endregion
        /// <summary>
        /// Clears only the displayed results and the text box; lstHistory and the history file stay
        /// as they are.
        /// </summary>
        void FabOnClick(object sender, EventArgs eventArgs)
        {
            HandleRecentSearch();
            var view = (View)sender;
            Snackbar.Make(view, "Cleaned", Snackbar.LengthShort)
                .SetAction("Action", (View.IOnClickListener)null).Show();
        }
        #region present clicked nav item
        /// <summary>
        /// Each branch handles one drawer item; afterwards the drawer closes and the item is
        /// unchecked, so no entry stays highlighted when the drawer is reopened.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Resource.Id.nav_history)
            {
                HandleBtnHistoryClick();
            }
            else if (id == Resource.Id.nav_clear_history)
            {
                HandleBtnDelHistoryClick();
            }
            else if (id == Resource.Id.nav_send)
            {
                // Not awaited, so the share sheet opens asynchronously while the drawer closes
                // below.
                ShareUri("https://play.google.com/store/apps/details?id=com.lanmenia.InstaDp");
            }
            else if (id == Resource.Id.nav_Source_code)
            {
                Intent intent = new Intent(Intent.ActionView);
                intent.SetData(Android.Net.Uri.Parse("http://www.instagram.com/lanmenia_9"));
                this.StartActivity(intent);
            }
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            drawer.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            item.SetChecked(false);
            item.SetCheckable(false);
            return true;
        }
        #endregion
        #region "Xamarin.Essentials" functionality
        private async Task ShareUri(string uri)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = uri,
                Title = "Share App"
            });
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes the result to Xamarin.Essentials so its own pending permission requests
            // complete; the request OnCreate makes with code 0 is not inspected here.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        #endregion
        #region handle text box methods
        // to handle 'Enter' key event to perform 'search' operation
        private void HandleEnterKey()
        {
            textBox.KeyPress += (sender, e) =>
            {
                // Other keys are left unhandled, so typed text still reaches the EditText as
                // normal.
                e.Handled = false;
                // Matching only the Down action means one Enter press, which sends both Down and
                // Up, starts one search rather than two.
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    btnSearch.PerformClick();
                    e.Handled = true;
                }
            };
        }
        #endregion
        /// <summary>
        /// Writes lstHistory as a JSON array that keeps only the first entry per username, so [a,
        /// b, a] is saved as [a, b]. Nothing is written when the list is empty, so after a delete
        /// the file is not recreated until a search adds an entry. FileMode.Create truncates the
        /// file, so it always holds the whole list rather than an appended part. Any failure only
        /// shows a toast.
        /// </summary>
        public void Savehistory()
        {
            try
            {
                if (lstHistory.Count > 0)
                {
                    List<InstagramResponse> UniqueList = new List<InstagramResponse>();

                    foreach (var item in lstHistory)
                    {
                        // Usernames are compared exactly and case-sensitively, so entries that
                        // differ only in letter case are both kept.
                        if (UniqueList.Select(x => x.graphql.User.username).ToList().Contains(item.graphql.User.username) is false)
                        {
                            UniqueList.Add(item);
                        }
                    }
                    var strfinal = JsonConvert.SerializeObject(UniqueList);
                    // check if directory exist
                    var fileExist = Directory.Exists(Utilities.DirectoryPath);
                    if (!fileExist)
                    {
                        Directory.CreateDirectory(Utilities.DirectoryPath);
                    }
                    // access history file to modify it by adding new user
                    using (FileStream file = new FileStream(Utilities.HistoryFile,
                    FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    using (StreamWriter sw = new StreamWriter(file))
                    {
                        sw.WriteLine(strfinal);
                        sw.Close();
                    }
                }
            }
            catch (Exception e)
            {
                PrintMessage("Failed to Save Current Details", ToastLength.Short);
            }
        }
        #region "perform click" methods
        /// <summary>
        /// Replaces the displayed results with the saved history. The file is written oldest first,
        /// so isReversed is reset to false and SetupRecycleView flips the list to put the latest
        /// search on top.
        /// </summary>
        private void HandleBtnHistoryClick()
        {
            try
            {
                lstAllResponse.Clear();
                if (File.Exists(Utilities.HistoryFile) is false)
                {
                    throw new Exception("No Privious History Found");
                }
                lstAllResponse = GetFileContent();
                // If GetFileContent returns null, this line throws and its message becomes the
                // toast; the finally block then restores an empty list so later Add and Clear
                // calls keep working.
                if (lstAllResponse.Count == 0)
                {
                    throw new Exception("No Privious History Found");
                }
                isReversed = false;
                SetupRecycleView();
            }
            catch (Exception e)
            {
                PrintMessage(e.Message, ToastLength.Short);
            }
            finally
            {
                if (lstAllResponse is null)
                {
                    lstAllResponse = new List<InstagramResponse>();
                }
            }
        }
        /// <summary>
        /// Deletion runs only from the dialog's Delete button, which removes the file and empties
        /// both lists, so the next Savehistory starts a fresh file.
        /// </summary>
        private void HandleBtnDelHistoryClick()
        {
            try
            {
                Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder(this);
                alertDiag.SetTitle("Confirm delete");
                alertDiag.SetMessage("This will delete all search history");
                alertDiag.SetPositiveButton("Delete", async (senderAlert, args) =>
                {
                    if (File.Exists(Utilities.HistoryFile))
                    {
                        File.Delete(Utilities.HistoryFile);
                    }
                    lstAllResponse.Clear();
                    lstHistory.Clear();
                    objRecycleView.RemoveAllViews();
                    PrintMessage("Legend Often Deletes The History", ToastLength.Short);
                });
                alertDiag.SetNegativeButton("Cancel", (senderAlert, args) =>
                {
                    alertDiag.Dispose();
                });
                Dialog diag = alertDiag.Create();
                diag.Show();
            }
            catch (Exception e1)
            {
                PrintMessage(e1.Message, ToastLength.Short);
            }
        }
        /// <summary>
        /// The button stays disabled for the whole await, so a second tap cannot start a parallel
        /// request. SetupRecycleView runs even when the lookup found nothing and then redraws the
        /// existing list, and Savehistory runs in the finally block whether or not the search
        /// succeeded.
        /// </summary>
        private async Task HandleSearchClick()
        {
            try
            {
                btnSearch.Enabled = false;
                await HandleBtnClick();
                SetupRecycleView();
            }
            catch (Exception)
            {

            }
            finally
            {
                this.Savehistory();
                btnSearch.Enabled = true;
            }
        }
        private async Task HandleBtnClick()
        {
            try
            {
                // Spaces are stripped before GetActualUserId, and a name that ends up blank or
                // whitespace stops here with a hint instead of sending a request.
                var userId = textBox.Text.Replace(" ", "");
                userId = GetActualUserId(userId);
                if (String.IsNullOrWhiteSpace(userId))
                {
                    PrintMessage("Please Insert UserId OR User's URL", ToastLength.Short);
                    return;
                }
                // GetDataByUserName catches its own errors, so the bar is hidden again after a
                // failed lookup too.
                progressBar.Visibility = ViewStates.Visible;
                await GetDataByUserName(userId);
                progressBar.Visibility = ViewStates.Invisible;
            }
            catch (WebException e)
            {
                textBox.Text = "";
                PrintMessage(e.Message, ToastLength.Short);
            }
            catch (Exception e1)
            {
                textBox.Text = "";
                PrintMessage(e1.Message, ToastLength.Short);
            }
        }
        /// <summary>
        /// Removes every entry for this username from both lists, so a fresh result replaces the
        /// old one instead of duplicating it; the comparison is exact, so "Name" and "name" count
        /// as different users.
        /// </summary>
        private void HandleDuplicateUserName(string userTextvalue)
        {

            if (lstAllResponse.Count > 0 && lstAllResponse.Where(x => x.graphql.User.username == userTextvalue).Count() > 0)
            {
                var tempUser = lstAllResponse.Where(x => x.graphql.User.username == userTextvalue).FirstOrDefault();
                lstAllResponse.RemoveAll(x => x.graphql.User.username == tempUser.graphql.User.username);
            }
            if (lstHistory.Count > 0 && lstHistory.Where(x => x.graphql.User.username == userTextvalue).Count() > 0)
            {
                var tempUser = lstHistory.Where(x => x.graphql.User.username == userTextvalue).FirstOrDefault();
                lstHistory.RemoveAll(x => x.graphql.User.username == tempUser.graphql.User.username);
            }
        }
        /// <summary>
        /// Fetches the user's JSON, then adds the result to the end of lstHistory and to the front
        /// of lstAllResponse. A WebException, such as an error status from the server, shows "User
        /// Not Found", and other failures show their own message. A failure before deserialization
        /// leaves both lists unchanged.
        /// </summary>
        private async Task GetDataByUserName(string userName)
        {
            try
            {
                var url = Utilities.InstagramUrl + userName + "/?__a=1";
                WebRequest request = WebRequest.Create(url);
                request.Timeout = int.MaxValue;
                request.Method = "GET";
                WebResponse res = await request.GetResponseAsync();
                if (res is null)
                {
                    throw new Exception("No Such User Found !");
                }
                // An HTML reply in place of JSON is treated as a failed connection, not as user
                // data.
                if (res.ContentType.Contains("text/html"))
                {
                    throw new Exception("Connection With Instagram Failed, Please try again later");
                }
                Stream posts = res.GetResponseStream();
                StreamReader reader = new StreamReader(posts, System.Text.Encoding.UTF8);
                string finalResult = reader.ReadToEnd();
                InstagramResponse instaResponse = JsonConvert.DeserializeObject<InstagramResponse>(finalResult);
                // Only a found account replaces its earlier entry, so a failed search keeps it.
                HandleDuplicateUserName(userName);
                lstHistory.Add(instaResponse);
                // Worked example: the shown list [C, B, A] with isReversed true becomes [A, B, C].
                // D is then appended to give [A, B, C, D], and the second reversal gives [D, C, B,
                // A] with isReversed true again.
                if (isReversed)
                {
                    lstAllResponse.Reverse();
                    isReversed = !isReversed;
                }
                lstAllResponse.Add(instaResponse);
                if (!isReversed)
                {
                    lstAllResponse.Reverse();
                    // reversed to get latest first
                    isReversed = !isReversed;
                }
            }
            catch (System.Net.WebException)
            {
                PrintMessage("User Not Found", ToastLength.Short);
            }
            catch (Exception e1)
            {
                PrintMessage(e1.Message, ToastLength.Long);
            }
        }
        #endregion
        #region misc methods
        /// <summary>
        /// Builds a new adapter over lstAllResponse on each call and first makes sure the list is
        /// newest first. ProfileClick reads lstAllResponse[args.Position], so it depends on the
        /// list still being in the order shown.
        /// </summary>
        private void SetupRecycleView()
        {
            objRecycleView.RemoveAllViews();
            objRecycleView.SetLayoutManager(new LinearLayoutManager(objRecycleView.Context));
            if (isReversed is false)
            {
                lstAllResponse.Reverse();
                // reversed to get latest first
                isReversed = !isReversed;
            }
            CardAdapter mAdapter = new CardAdapter(lstAllResponse);
            objRecycleView.SetAdapter(mAdapter);
            mAdapter.ItemClick += (sender, e) => ProfileClick(sender, e);
        }
        /// <summary>
        /// Static, so every instance of this activity shares the flag and it outlives a single
        /// instance, while the two lists belong to each instance.
        /// </summary>
        static bool isReversed = false;
        /// <summary>
        /// Opens SingleImageActivity with the tapped card's picture URL and username as extras; the
        /// ItemClick lambda discards the null this method returns.
        /// </summary>
        EventHandler<CardAdapterClickEventArgs> ProfileClick(object sender, CardAdapterClickEventArgs args)
        {
            // After SetupRecycleView the flag is normally already true, so this reversal runs only
            // if the flag was reset in the meantime.
            if (isReversed == false)
            {
                lstAllResponse.Reverse();
                isReversed = !isReversed;
            }
            Intent i = new Intent(this, typeof(SingleImageActivity));
            i.PutExtra("profileURL", lstAllResponse[args.Position].graphql.User.profile_pic_url);
            i.PutExtra("username", lstAllResponse[args.Position].graphql.User.username);
            this.StartActivity(i);
            return null;
        }
        private void HandleRecentSearch()
        {
            // to clear the cache list
            lstAllResponse.Clear();
            // to clean the recycle view
            objRecycleView.RemoveAllViews();
            textBox.Text = string.Empty;
        }
        /// <summary>
        /// Looks up the views the handlers use; their IDs come from activity_main, so
        /// SetContentView must run before this method.
        /// </summary>
        private void GetAllViews()
        {
            objRecycleView = FindViewById<RecyclerView>(Resource.Id.recyclerview);
            textBox = FindViewById<EditText>(Resource.Id.editText_box);
            btnSearch = FindViewById<Button>(Resource.Id.button_submit);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
        }
        #endregion
    }
}
