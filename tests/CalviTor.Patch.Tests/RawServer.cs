using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CalviTor.Patch.Tests
{
    /// <summary>
    /// A TCP server on 127.0.0.1 that answers each connection in turn with the next of its answers,
    /// the last one for all later connections: a status line and headers, then that many body
    /// bytes of "abc...z" repeated, then it closes. With a certificate it speaks TLS.
    /// </summary>
    public sealed class RawServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public RawServer(X509Certificate2? certificate, params (string Head, long BodyLength)[] answers)
        {
            _listener.Start();
            _ = Task.Run(async () =>
            {
                var block = Enumerable.Range(0, 1 << 20).Select(i => (byte)('a' + i % 26)).ToArray();
                for (var answer = 0; ; answer++)
                {
                    var (head, bodyLength) = answers[Math.Min(answer, answers.Length - 1)];
                    using var client = await _listener.AcceptTcpClientAsync();
                    Stream stream = client.GetStream();
                    if (certificate != null)
                    {
                        var tls = new SslStream(stream);
                        await tls.AuthenticateAsServerAsync(certificate);
                        stream = tls;
                    }

                    // The request is read up to the empty line that ends its headers.
                    var request = new StreamReader(stream, Encoding.ASCII);
                    while (!string.IsNullOrEmpty(await request.ReadLineAsync()))
                    {
                    }

                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head + "\r\nConnection: close\r\n\r\n"));
                    for (long sent = 0; sent < bodyLength; sent += block.Length)
                    {
                        await stream.WriteAsync(block, 0, (int)Math.Min(block.Length, bodyLength - sent));
                    }
                    await stream.DisposeAsync();
                }
            });
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
