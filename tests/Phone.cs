using System;
using System.IO;
using FastestInstaDp;
using Stubs;
using Xunit;

// The device, the storage and Instagram's address are the process's own, so one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FastestInstaDp.Tests
{
    /// <summary>
    /// The app on the stand-in device, launched as the launcher does, on a storage folder of its
    /// own and pointed at an Instagram replacement with the default accounts.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public readonly string Storage = Directory.CreateTempSubdirectory().FullName;
        public readonly Instagram.Server Instagram = new Instagram.Server();
        readonly StringWriter output = new StringWriter();
        Device device;

        public Phone()
        {
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Storage);
            Environment.SetEnvironmentVariable("INSTAGRAM_URL", Instagram.Url);
            Restart();
        }

        public string HistoryFile => Path.Combine(Storage, "FastestInstaDp", "history.json");

        /// <summary>Starts the app anew on the same storage.</summary>
        public void Restart()
        {
            device = new Device(typeof(MainActivity).Assembly, output);
            device.Launch();
        }

        /// <summary>Does the lines and gives what the device printed meanwhile.</summary>
        public string Do(params string[] lines)
        {
            var start = output.GetStringBuilder().Length;
            foreach (var line in lines)
            {
                device.Do(line);
            }
            return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
        }

        public string Search(string name) => Do("type editText_box " + name, "click button_submit");

        public void Dispose()
        {
            Instagram.Dispose();
            Directory.Delete(Storage, true);
        }
    }
}
