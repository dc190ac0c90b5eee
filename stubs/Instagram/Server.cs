// Stand-in: a small local replacement for Instagram, on a free loopback port. It holds the accounts
// of a JSON file (an array of objects with username, full_name, is_private and is_verified) and
// answers GET /NAME/?__a=1 with {"graphql":{"user":{...}}} as application/json, or 404 for an
// account it doesn't hold; each account's profile_pic_url, /NAME/picture.jpg, serves a blank
// placeholder JPEG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Instagram
{
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, JObject> accounts;
        readonly byte[] picture = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.jpg"));

        /// <summary>Serves the accounts of the file, by default accounts.json beside it.</summary>
        public Server(string accountsFile = null)
        {
            accountsFile ??= Path.Combine(AppContext.BaseDirectory, "accounts.json");
            accounts = JArray.Parse(File.ReadAllText(accountsFile)).Cast<JObject>().ToDictionary(a => (string)a["username"]);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Serve();
        }

        public string Url { get; }

        async void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // stopped
                }
                Answer(context.Request, context.Response);
            }
        }

        void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            accounts.TryGetValue(path[0], out var account);
            if (account != null && path.Length == 1 && request.QueryString["__a"] == "1")
            {
                var user = (JObject)account.DeepClone();
                user["profile_pic_url"] = Url + path[0] + "/picture.jpg";
                var reply = new JObject { ["graphql"] = new JObject { ["user"] = user } };
                Send(response, "application/json", Encoding.UTF8.GetBytes(reply.ToString()));
            }
            else if (account != null && path.Length == 2 && path[1] == "picture.jpg")
            {
                Send(response, "image/jpeg", picture);
            }
            else
            {
                response.StatusCode = 404;
                response.Close();
            }
        }

        static void Send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.Close(body, false);
        }

        public void Dispose() => listener.Close();
    }
}
