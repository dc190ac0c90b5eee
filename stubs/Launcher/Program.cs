// Stand-in: the launcher of the stand-in device. It starts the Instagram replacement (with the
// accounts file given as its argument) and points the app at it, starts the app's launcher
// activity, then does one line of standard input at a time until the input or the app ends.
using System;
using System.Reflection;
using Stubs;

using (var instagram = new Instagram.Server(args.Length > 0 ? args[0] : null))
{
    Environment.SetEnvironmentVariable("INSTAGRAM_URL", instagram.Url);
    var device = new Device(Assembly.Load("FastestInstaDp"), Console.Out);
    device.Launch();
    for (string line; (line = Console.ReadLine()) != null;)
    {
        try
        {
            if (!device.Do(line))
            {
                break;
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("error: " + e.Message);
        }
    }
}
