/*
 * Checks the picture screen that a list row opens: the intent it is started with, the loaded
 * image, going back, and the download button. The download checks cover storage permission,
 * numbered names for repeated saves, and failure once the Instagram replacement is stopped.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace FastestInstaDp.Tests
{
    public class PictureScreenTests
    {
        /// <summary>
        /// Only runs two searches, leaving city.news in row 0 and jane.doe in row 1. The caller
        /// owns and disposes the Phone.
        /// </summary>
        static Phone OpenSecondRow()
        {
            var phone = new Phone();
            phone.Search("jane.doe");
            phone.Search("city.news");
            return phone;
        }

        [Fact]
        public void RowOpensThatAccountsPictureAndBackReturns()
        {
            using var phone = OpenSecondRow();
            var picture = phone.Instagram.Url + "jane.doe/picture.jpg";
            // The row click starts the picture screen with the account's picture address and name
            // as extras.
            Assert.Equal($"start: SingleImageActivity profileURL={picture} username=jane.doe\n", phone.Do("row 1"));
            Assert.Contains($"imgSinglePic ImageView image={picture} 1027 bytes", phone.Do("screen"));
            Assert.Equal("finish: SingleImageActivity\n", phone.Do("back"));
            Assert.Contains("row 1: ", phone.Do("screen"));
        }

        [Fact]
        public async Task DownloadSavesEachTimeUnderAFreeName()
        {
            using var phone = OpenSecondRow();
            phone.Do("row 0");
            var folder = Path.Combine(phone.Storage, "Pictures", "InstaDp");
            Assert.Equal($"scan: {folder}/city.news.jpg\ntoast: Image Saved to Gallery\n", phone.Do("click imgDown"));
            // A second save doesn't overwrite: it gets a _1 suffix, and each save prints a scan
            // line before its toast.
            Assert.Equal($"scan: {folder}/city.news_1.jpg\ntoast: Image Saved to Gallery\n", phone.Do("click imgDown"));
            var served = await new HttpClient().GetByteArrayAsync(phone.Instagram.Url + "city.news/picture.jpg");
            Assert.Equal(served, File.ReadAllBytes(Path.Combine(folder, "city.news.jpg")));
            Assert.Equal(served, File.ReadAllBytes(Path.Combine(folder, "city.news_1.jpg")));
            Assert.Equal(2, Directory.GetFiles(folder).Length);
            Assert.Contains("lblDownload TextView \"Download\"", phone.Do("screen"));
        }

        [Fact]
        public void DownloadNeedsStoragePermissionAndThePicture()
        {
            using var phone = OpenSecondRow();
            phone.Do("row 0", "deny storage");
            Assert.Equal("toast: Requires Storage Permission\n", phone.Do("click imgDown"));
            // When permission is denied, not even the Pictures folder is created.
            Assert.False(Directory.Exists(Path.Combine(phone.Storage, "Pictures")));
            phone.Instagram.Dispose();
            // The picture already shown isn't reused: once the server is stopped, the download
            // fails even with permission granted.
            Assert.Equal("toast: Download Failed.\n", phone.Do("allow storage", "click imgDown"));
        }
    }
}
