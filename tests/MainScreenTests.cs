/*
 * Drives the main screen of the app through a Phone, sending the device lines such as type, click,
 * enter, drawer, nav, button and back, and checking the text it prints: screen dumps, toasts,
 * snackbars, dialogs and started intents. Each test builds its own Phone, so it gets a fresh
 * storage folder, a fresh Instagram replacement and a newly launched app. History tests also read
 * the saved history file in that folder.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace FastestInstaDp.Tests
{
    public class MainScreenTests
    {
        [Fact]
        public void LaunchShowsSearchBoxButtonAndEmptyList()
        {
            using var phone = new Phone();
            var screen = phone.Do("screen");
            Assert.Contains("screen: MainActivity", screen);
            Assert.Contains("editText_box EditText \"\"", screen);
            Assert.Contains("button_submit Button \"Search\"", screen);
            Assert.Contains("recyclerview RecyclerView", screen);
            // Each list item appears in a screen dump as a line starting with "row ", so its
            // absence means the list is empty.
            Assert.DoesNotContain("row ", screen);
        }

        [Fact]
        public void SearchShowsRowsNewestFirstWithBadgesAndSavesHistory()
        {
            using var phone = new Phone();
            phone.Search("jane.doe");
            phone.Search("city.news");
            var screen = phone.Do("screen");
            // city.news was searched last, so it is row 0. Its private icon is hidden and its
            // verified icon shown, while jane.doe's row below shows the reverse.
            Assert.Contains($"row 0: imgSearchListProfile ImageView image={phone.Instagram.Url}city.news/picture.jpg 1027 bytes | tvSearchListAcc TextView \"city.news\" | tvSearchListName TextView \"City News\" | imgSearchListPrivateAcc ImageView hidden | imgSearchListVarified ImageView\n", screen);
            Assert.Contains("row 1: imgSearchListProfile ImageView image=", screen);
            Assert.Contains("tvSearchListAcc TextView \"jane.doe\" | tvSearchListName TextView \"Jane Doe\" | imgSearchListPrivateAcc ImageView | imgSearchListVarified ImageView hidden", screen);
            // The file keeps jane.doe before city.news, the reverse of the list. Without the
            // Singleline option "." skips newlines, so both names must stand on one line of the
            // file.
            Assert.Matches("jane.doe.*city.news", File.ReadAllText(phone.HistoryFile));
        }

        [Fact]
        public void EnterWithProfileLinkFindsTheAccount()
        {
            using var phone = new Phone();
            // A whole profile link with a query string is typed and sent with the enter key
            // instead of the button. The row shows only the account name taken from it.
            phone.Do("type editText_box https://www.instagram.com/sunny.trails/?hl=en", "enter editText_box");
            Assert.Matches("row 0: imgSearchListProfile ImageView image=.* \"sunny.trails\"", phone.Do("screen"));
        }

        [Fact]
        public void SearchMessagesForEmptyBoxUnknownAccountAndHtmlReply()
        {
            using var phone = new Phone();
            Assert.Equal("toast: Please Insert UserId OR User's URL\n", phone.Search(""));
            // The replacement answers 404 for an account it doesn't hold.
            Assert.Equal("toast: User Not Found\n", phone.Search("nobody"));
            // Binding port 0 lets the system choose a free loopback port. The probe is stopped so
            // the HttpListener below can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using var html = new HttpListener();
            html.Prefixes.Add(url);
            html.Start();
            // Answers a single request with an HTML page and status 200, which is enough for the
            // one search below.
            Task.Run(async () =>
            {
                var context = await html.GetContextAsync();
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.Close(Encoding.UTF8.GetBytes("<html><body>Login</body></html>"), false);
            });
            // Changed after launch, so the next search is expected to reach the HTML server. The
            // variable is process-wide, which is one reason tests don't run in parallel.
            System.Environment.SetEnvironmentVariable("INSTAGRAM_URL", url);
            Assert.Equal("toast: Connection With Instagram Failed, Please try again later\n", phone.Search("city.news"));
            Assert.DoesNotContain("row ", phone.Do("screen"));
        }

        [Fact]
        public void SameAccountAgainStandsOnceAtTheTop()
        {
            using var phone = new Phone();
            phone.Search("jane.doe");
            phone.Search("city.news");
            phone.Search("jane.doe");
            var screen = phone.Do("screen");
            // Searching jane.doe again moves it to the top instead of adding a row. adView right
            // after row 1 shows that no third row exists.
            Assert.Matches("row 0: .*\"jane.doe\".*\nrow 1: .*\"city.news\".*\nadView", screen);
            // The quoted name appears once, so the repeated search left no duplicate in the
            // history file.
            Assert.Single(Regex.Matches(File.ReadAllText(phone.HistoryFile), "\"jane.doe\""));
        }

        [Fact]
        public void CleanClearsListAndBoxButKeepsHistory()
        {
            using var phone = new Phone();
            phone.Search("jane.doe");
            Assert.Equal("snackbar: Cleaned\n", phone.Do("click fab"));
            var screen = phone.Do("screen");
            Assert.Contains("editText_box EditText \"\"", screen);
            Assert.DoesNotContain("row ", screen);
            Assert.Contains("jane.doe", File.ReadAllText(phone.HistoryFile));
        }

        [Fact]
        public void HistoryShowsSavedAccountsNewestFirstAfterRestart()
        {
            using var phone = new Phone();
            // drawer opens the drawer first. Before any search the history item only gives this
            // toast.
            Assert.Equal("toast: No Privious History Found\n", phone.Do("drawer", "nav nav_history"));
            phone.Search("jane.doe");
            phone.Search("city.news");
            // With the server stopped, the search gets the same toast as an unknown account, not
            // the connection message.
            phone.Instagram.Dispose();
            Assert.Equal("toast: User Not Found\n", phone.Search("jane.doe"));
            // Restart launches a new device on the same storage, so the history rows below come
            // from the file alone.
            phone.Restart();
            phone.Do("drawer", "nav nav_history");
            var screen = phone.Do("screen");
            Assert.Matches("row 0: .*\"city.news\".*\nrow 1: .*\"jane.doe\".*\nadView", screen);
            // Choosing a drawer item leaves the drawer closed.
            Assert.DoesNotContain(" open", screen);
        }

        [Fact]
        public void ClearHistoryDeletesOnlyWhenConfirmed()
        {
            using var phone = new Phone();
            phone.Search("jane.doe");
            // The dialog line gives title, message and both button labels.
            Assert.Equal("dialog: Confirm delete | This will delete all search history | Delete | Cancel\n", phone.Do("nav nav_clear_history"));
            phone.Do("button Cancel");
            Assert.True(File.Exists(phone.HistoryFile));
            Assert.Contains("row 0:", phone.Do("screen"));
            phone.Do("nav nav_clear_history");
            Assert.Equal("toast: Legend Often Deletes The History\n", phone.Do("button Delete"));
            // Delete removes the whole file rather than emptying it, and clears the list.
            Assert.False(File.Exists(phone.HistoryFile));
            Assert.DoesNotContain("row ", phone.Do("screen"));
            phone.Search("city.news");
            // The next search starts a new history that doesn't hold the deleted account.
            Assert.DoesNotContain("jane.doe", File.ReadAllText(phone.HistoryFile));
        }

        [Fact]
        public void ShareAndSourceCodeHandTheirLinksOn()
        {
            using var phone = new Phone();
            Assert.Equal("share: Share App https://play.google.com/store/apps/details?id=com.lanmenia.InstaDp\n", phone.Do("drawer", "nav nav_send"));
            Assert.Equal("view: http://www.instagram.com/lanmenia_9\n", phone.Do("drawer", "nav nav_Source_code"));
        }

        [Fact]
        public void BackClosesTheDrawerFirstThenLeaves()
        {
            using var phone = new Phone();
            // The first back closes the open drawer, and only the second one finishes the
            // activity.
            Assert.Contains("drawer_layout DrawerLayout open", phone.Do("drawer", "screen"));
            Assert.Contains("drawer_layout DrawerLayout\n", phone.Do("back", "screen"));
            Assert.Equal("finish: MainActivity\n", phone.Do("back"));
        }
    }
}
