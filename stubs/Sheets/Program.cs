// A small working replacement of the spreadsheet service: the console start of SheetsServer.
using System;
using System.Globalization;
using System.Threading;

namespace Sheets
{
    /// <summary>
    /// dotnet run --project stubs/Sheets -- --root &lt;folder&gt; [--port 8090]; runs until Ctrl+C.
    /// </summary>
    public static class SheetsMain
    {
        public static int Main(string[] args)
        {
            string root = null;
            var port = 8090;
            var usage = false;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--root" && i + 1 < args.Length)
                    root = args[++i];
                else if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else
                    usage = true;
            }

            if (root == null || usage)
            {
                Console.Error.WriteLine("usage: Sheets --root <folder> [--port 8090]   (serves <folder>/<sheetId>/<SheetName>.csv)");
                return 2;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (var server = new SheetsServer(root, port))
            {
                server.Start();
                Console.WriteLine("sheets: serving {0} on {1}", root, server.Url);
                stop.WaitOne();
            }

            return 0;
        }
    }
}
