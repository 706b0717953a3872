// Stand-in for Android's part in starting the app: the main thread that starts MainActivity and runs
// its queue, and the touch screen, as commands typed on stdin (see README).
namespace IxdeTia.Host
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Threading;
    using Xamarin.Forms.Platform.Android;

    public static class Program
    {
        // The app's data folder: the first argument, else IXDETIA_HOME, else a folder under the system temp.
        public static int Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("IXDETIA_HOME") ?? Path.Combine(Path.GetTempPath(), "ixdetia-host");
            var host = new Host(folder);
            host.Start();
            Console.WriteLine("started; data in " + Path.GetFullPath(folder));

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            while (true)
            {
                Forms.RunPending();
                if (!lines.TryTake(out var command, 10))
                    continue;
                Console.WriteLine("> " + command);
                Console.WriteLine(host.Execute(command));
                if (host.Finished)
                    return 0;
            }
        }
    }
}
