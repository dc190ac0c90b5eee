using FastestInstaDp.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace FastestInstaDp.Class
{
    public static class MainScreen
    {
        /// <summary>
        /// The search history that Savehistory wrote, oldest first; null when none is saved yet.
        /// </summary>
        public static List<InstagramResponse> GetFileContent()
        {
            if (File.Exists(Utilities.HistoryFile) is false)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<List<InstagramResponse>>(File.ReadAllText(Utilities.HistoryFile));
        }

        /// <summary>
        /// The account name from a name, or from a profile link such as
        /// https://www.instagram.com/NAME/?hl=en.
        /// </summary>
        public static string GetActualUserId(string userId)
        {
            userId = userId.Split('?')[0].TrimEnd('/');
            return userId.Substring(userId.LastIndexOf('/') + 1);
        }
    }
}
