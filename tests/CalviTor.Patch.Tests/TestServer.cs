/*
 * A background loop takes requests one at a time, counts hits per path, looks up the registered
 * body and writes it whole or as a byte range. Serve and Hits prefix "/" so their keys match the
 * request's absolute path. Both dictionaries are concurrent because tests write them while the
 * loop reads them. Dispose closes the listener, and the loop then ends through the catch around
 * GetContextAsync.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CalviTor.Patch.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 serving fixed bodies with their Content-Length; a Range (open
    /// ended too) is answered with 206 and its slice unless AnswersRange is off, an unknown path
    /// with 404.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, byte[]> _bodies = new ConcurrentDictionary<string, byte[]>();
        private readonly ConcurrentDictionary<string, int> _hits = new ConcurrentDictionary<string, int>();

        public string Url { get; }

        public bool AnswersRange { get; set; } = true;

        public TestServer()
        {
            // Binding to port 0 lets the operating system pick a free port. The finder is stopped
            // right away so HttpListener can claim that same port through the prefix.
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)portFinder.LocalEndpoint).Port}/";
            portFinder.Stop();

            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The loop runs detached and is never awaited, so the constructor returns while
            // requests are still being served.
            _ = Task.Run(ServeAsync);
        }

        public void Serve(string path, string body)
        {
            _bodies["/" + path] = Encoding.UTF8.GetBytes(body);
        }

        public int Hits(string path)
        {
            return _hits.GetValueOrDefault("/" + path);
        }

        private async Task ServeAsync()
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
                    return;
                }

                var path = context.Request.Url!.AbsolutePath;
                // Hits are counted before the body lookup, so requests answered with 404 are
                // counted as well.
                _hits.AddOrUpdate(path, 1, (_, hits) => hits + 1);

                var response = context.Response;
                if (!_bodies.TryGetValue(path, out var body))
                {
                    response.StatusCode = 404;
                    response.Close();
                    continue;
                }

                var range = context.Request.Headers["Range"];
                if (range != null && AnswersRange)
                {
                    // Only a single range of the form bytes=from-to is handled. For example
                    // "bytes=5-" on a 12-byte body gives from 5 and to 11, sends Content-Range
                    // "bytes 5-11/12", and returns a 7-byte slice.
                    var bounds = range.Substring("bytes=".Length).Split('-');
                    var from = int.Parse(bounds[0]);
                    var to = bounds[1].Length > 0 ? int.Parse(bounds[1]) : body.Length - 1;
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", $"bytes {from}-{to}/{body.Length}");
                    // The end of the range is inclusive, hence to + 1 for the exclusive end of the
                    // slice.
                    body = body[from..(to + 1)];
                }

                // The length is set before writing so the listener sends a Content-Length header
                // instead of chunked encoding.
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body);
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
