// A small working replacement of the spreadsheet service: serves the sheets of a spreadsheet id from a folder of CSV files.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Sheets
{
    /// <summary>
    /// Serves the spreadsheets kept as &lt;root&gt;/&lt;sheetId&gt;/&lt;SheetName&gt;.csv on http://127.0.0.1:&lt;port&gt;/.
    /// GET /&lt;sheetId&gt;/ answers the sheet names, one a line, sorted; GET /&lt;sheetId&gt;/&lt;SheetName&gt; answers
    /// that sheet's CSV. An unknown id or sheet answers 404.
    /// </summary>
    public sealed class SheetsServer : IDisposable
    {
        private readonly string _root;
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public SheetsServer(string root, int port)
        {
            _root = Path.GetFullPath(root);
            Port = port != 0 ? port : FreePort();
            _listener.Prefixes.Add(Url);
        }

        public int Port { get; private set; }

        /// <summary>
        /// The service's address, e.g. http://127.0.0.1:8090/ (what Config.SheetsServiceUrl holds).
        /// </summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }

                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("sheets: {0}", e.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var status = 404;
            string body = "not found";
            string type = "text/plain; charset=utf-8";

            var parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var id = parts.Length > 0 ? Uri.UnescapeDataString(parts[0]) : "";
            var dir = Path.Combine(_root, id);

            if (Directory.Exists(dir))
            {
                if (parts.Length == 1)
                {
                    var files = Directory.GetFiles(dir, "*.csv");
                    var names = new string[files.Length];
                    for (var i = 0; i < files.Length; i++)
                        names[i] = Path.GetFileNameWithoutExtension(files[i]);
                    Array.Sort(names, StringComparer.Ordinal);
                    status = 200;
                    body = string.Join("\n", names);
                }
                else if (parts.Length == 2)
                {
                    var name = Uri.UnescapeDataString(parts[1]);
                    var file = Path.Combine(dir, name + ".csv");
                    if (File.Exists(file))
                    {
                        status = 200;
                        body = File.ReadAllText(file);
                        type = "text/csv; charset=utf-8";
                    }
                }
            }

            Console.WriteLine("sheets: {0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, status);

            var bytes = new UTF8Encoding(false).GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
