/*
 * Checks the download and HTTP services against the test base's local server. Unusual transfers
 * use a RawServer instead, which replays a scripted status line and headers followed by the given
 * number of body bytes, cycling through the alphabet. The helper downloads into a memory stream
 * and returns the written text, so tests compare the reported byte count with the bytes actually
 * written. The cases cover hooks on request creation, refusal of a self-signed certificate, whole,
 * ranged and block downloads, bodies over two gibibytes or without a length, retries after a short
 * body, and the errors for an ignored range, a missing resource and a non-JSON body.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CalviTor.Patch.Core;
using CalviTor.Patch.Core.Hooks;
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.IO.Http.Hooks;
using CalviTor.Patch.Core.Localization;
using CalviTor.Patch.Example;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class DownloadsTests : RuntimeTestBase
    {
        /// <summary>
        /// Twenty distinct characters, so any slice shows its offsets: indexes 5 to 9 are 56789,
        /// and 15 to the end are fghij.
        /// </summary>
        private const string Body = "0123456789abcdefghij";

        /// <summary>
        /// Records each call as a pair of hook instance and request in one list shared by every
        /// instance, so the test can check the order across hooks.
        /// </summary>
        private class RecordingHook : IHook<CreateHttpRequestHookPayload>
        {
            private readonly List<(RecordingHook Hook, HttpRequest Request)> _calls;

            public RecordingHook(List<(RecordingHook, HttpRequest)> calls)
            {
                _calls = calls;
            }

            public void Execute(CreateHttpRequestHookPayload payload)
            {
                _calls.Add((this, payload.Request));
            }
        }

        private async Task<(Result<DownloadResult, DownloadErrorPayload> Result, string Written)> DownloadAsync(HttpRelativeUrl url, DownloadOptions options)
        {
            using var target = new MemoryStream();
            var result = await Get<IDownloadService>().DownloadAsync(url, target, options, CancellationToken.None);

            // A fresh stream per call means the text holds only this download's bytes.
            return (result, Encoding.UTF8.GetString(target.ToArray()));
        }

        [Fact]
        public void CreateRequestRunsEveryHookOnTheNewRequest()
        {
            var calls = new List<(RecordingHook, HttpRequest)>();
            var first = new RecordingHook(calls);
            var second = new RecordingHook(calls);
            Get<IHookService>().RegisterHook(first);
            Get<IHookService>().RegisterHook(second);

            // Range(0, 10) has an exclusive end, so the header reads bytes=0-9, the inclusive HTTP
            // form.
            var ranged = Get<IHttpService>().CreateRequest(HttpAbsoluteUrl.From(Server.Url + "file.bin"), new Range(0, 10));
            var whole = Get<IHttpService>().CreateRequest(HttpAbsoluteUrl.From(Server.Url + "file.bin"), Optional<Range>.None());

            Assert.Equal("bytes=0-9", ranged.UnderlyingRequest.Headers[HttpRequestHeader.Range]);
            Assert.Null(whole.UnderlyingRequest.Headers[HttpRequestHeader.Range]);
            // Each registered hook runs on every request as it is created, in registration order:
            // both hooks for the ranged request, then both for the whole one.
            Assert.Equal(new[] { (first, ranged), (second, ranged), (first, whole), (second, whole) }, calls);
        }

        [Fact]
        public async Task UntrustedCertificateIsRefused()
        {
            // A self-signed certificate that names localhost and is valid now, so the refusal
            // can't come from its dates or name.
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            using var server = new RawServer(certificate, ("HTTP/1.1 200 OK\r\nContent-Length: 2", 2));

            var response = Get<IHttpService>().CreateRequest(HttpAbsoluteUrl.From($"https://localhost:{server.Port}/a.txt"), Optional<Range>.None()).GetResponseAsync();

            // The refusal surfaces as a WebException thrown by GetResponseAsync, not as a result
            // value.
            await Assert.ThrowsAsync<WebException>(() => response);
        }

        [Fact]
        public async Task DownloadWritesTheResourceIntoTheStream()
        {
            Server.Serve("files/a.txt", Body);

            var (result, written) = await DownloadAsync("files/a.txt", DownloadOptions.Default);

            Assert.True(result.IsOk);
            Assert.Equal(Body.Length, result.Ok.DownloadedBytes);
            Assert.Equal(Body, written);
            // The reported count, the written text, the shared metrics and the single server hit
            // all agree on one transfer of 20 bytes.
            Assert.Equal((uint)Body.Length, Metrics.TotalBytesTransferred);
            Assert.Equal(1, Server.Hits("files/a.txt"));
        }

        [Fact]
        public async Task DownloadHeaderGivesTheSize()
        {
            Server.Serve("files/a.txt", Body);

            var header = await Get<IDownloadService>().DownloadHeaderAsync(HttpAbsoluteUrl.From(Server.Url + "files/a.txt"), DownloadOptions.Default, CancellationToken.None);

            // The size from the header alone matches the body length of 20.
            Assert.Equal(Body.Length, header.Ok.ContentSize);
        }

        [Fact]
        public async Task DownloadJsonGivesTheTypedObject()
        {
            Server.Serve("en.json", "{ \"Localizations\": { \"welcome\": \"Welcome\" } }");

            // The string converts implicitly to a relative URL, and the options and token take
            // their defaults.
            var payload = await Get<IDownloadService>().DownloadJsonAsync<LocalizationPayload>("en.json");

            Assert.Equal("Welcome", payload.Ok.Localizations["welcome"]);
        }

        [Fact]
        public async Task RangesAndBlocksWriteTheAskedBytes()
        {
            Server.Serve("files/a.txt", Body);

            // Range(5, 10) asks for five bytes and gets 56789.
            var (ranged, slice) = await DownloadAsync("files/a.txt", new DownloadOptions(new Range(5, 10), 0));
            // Range(15, Index.End) is open-ended, so it gets the last five characters, fghij.
            var (_, end) = await DownloadAsync("files/a.txt", new DownloadOptions(new Range(15, Index.End), 0));
            // With no range and 3 as the second option, all 20 bytes must still arrive, in order.
            var (blocks, whole) = await DownloadAsync("files/a.txt", new DownloadOptions(Optional<Range>.None(), 3));

            Assert.Equal(5, ranged.Ok.DownloadedBytes);
            Assert.Equal("56789", slice);
            Assert.Equal("fghij", end);
            Assert.Equal(Body.Length, blocks.Ok.DownloadedBytes);
            Assert.Equal(Body, whole);
        }

        [Fact]
        public async Task ResourceOverTwoGibibytesIsCountedWhole()
        {
            // int.MaxValue + 2 is 2147483649, more than an int can count; the body goes to
            // Stream.Null, so nothing is kept in memory.
            const long size = (long)int.MaxValue + 2;
            using var server = new RawServer(null, ($"HTTP/1.1 200 OK\r\nContent-Length: {size}", size));

            var result = await Get<IDownloadService>().DownloadAsync(HttpAbsoluteUrl.From($"http://127.0.0.1:{server.Port}/big.bin"), Stream.Null, DownloadOptions.Default, CancellationToken.None);

            Assert.Equal(size, result.Ok.DownloadedBytes);
        }

        [Fact]
        public async Task BodyWithoutContentLengthIsDownloadedWhole()
        {
            // Without a Content-Length the download reads until the server stops and counts 30
            // bytes.
            using var server = new RawServer(null, ("HTTP/1.1 200 OK", 30));
            using var target = new MemoryStream();

            var result = await Get<IDownloadService>().DownloadAsync(HttpAbsoluteUrl.From($"http://127.0.0.1:{server.Port}/a.txt"), target, DownloadOptions.Default, CancellationToken.None);

            Assert.Equal(30, result.Ok.DownloadedBytes);
            Assert.Equal("abcdefghijklmnopqrstuvwxyzabcd", Encoding.ASCII.GetString(target.ToArray()));
        }

        [Fact]
        public async Task RetryWritesOverTheFailedAttemptsPartialBody()
        {
            // The first response promises 20 bytes but sends 10, and the second sends all 20. The
            // target ends with exactly 20 bytes, so the retry overwrote the partial body instead
            // of appending to it.
            using var server = new RawServer(null, ("HTTP/1.1 200 OK\r\nContent-Length: 20", 10), ("HTTP/1.1 200 OK\r\nContent-Length: 20", 20));
            using var target = new MemoryStream();

            var result = await Get<IDownloadService>().DownloadAsync(HttpAbsoluteUrl.From($"http://127.0.0.1:{server.Port}/a.txt"), target, DownloadOptions.Default, CancellationToken.None);

            Assert.Equal(20, result.Ok.DownloadedBytes);
            Assert.Equal("abcdefghijklmnopqrst", Encoding.ASCII.GetString(target.ToArray()));
        }

        [Fact]
        public async Task ServerIgnoringTheRangeIsAnError()
        {
            Server.Serve("files/a.txt", Body);
            // With AnswersRange off, the ranged download must fail with ServerDoesNotSupportRange,
            // carry NotImplemented as its status, and write nothing.
            Server.AnswersRange = false;

            var (result, written) = await DownloadAsync("files/a.txt", new DownloadOptions(new Range(5, 9), 0));

            Assert.Equal(DownloadError.ServerDoesNotSupportRange, result.Error.Error);
            Assert.Equal(HttpStatusCode.NotImplemented, result.Error.StatusCode);
            Assert.Equal("", written);
        }

        [Fact]
        public async Task MissingResourceIsAnErrorAfterEveryAttempt()
        {
            // Neither path is served, so both requests fail on every attempt.
            var (result, _) = await DownloadAsync("files/missing.txt", DownloadOptions.Default);
            var header = await Get<IDownloadService>().DownloadHeaderAsync("files/missing-header.txt", DownloadOptions.Default, CancellationToken.None);

            Assert.Equal(DownloadError.ResourceReturnedError, result.Error.Error);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, result.Error.StatusCode);
            Assert.True(header.IsError);
            // The body download and the header download each try PatchRuntime.DownloadAttempts
            // times before giving up with ServiceUnavailable.
            Assert.Equal((int)PatchRuntime.DownloadAttempts, Server.Hits("files/missing.txt"));
            Assert.Equal((int)PatchRuntime.DownloadAttempts, Server.Hits("files/missing-header.txt"));
        }

        [Fact]
        public async Task BodyThatIsNotJsonIsAMalformedPayload()
        {
            Server.Serve("en.json", "not json");

            var payload = await Get<IDownloadService>().DownloadJsonAsync<LocalizationPayload>("en.json");

            Assert.Equal(DownloadError.MalformedPayload, payload.Error.Error);
            // A parse failure maps to MalformedPayload, with UnprocessableEntity as its status
            // code.
            Assert.Equal(HttpStatusCode.UnprocessableEntity, payload.Error.StatusCode);
        }
    }
}
