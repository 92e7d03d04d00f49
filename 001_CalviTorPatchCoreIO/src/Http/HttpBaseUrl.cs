/*
 * Wraps the root of an HTTP or HTTPS URL and ensures it ends with '/', so relative parts can be
 * appended by plain string joining.
 */
using CalviTor.Patch.Core.Asserts;

namespace CalviTor.Patch.Core.IO.Http
{
    public readonly struct HttpBaseUrl : IUrl
    {
        private const string HttpMarker = "http://";
        private const string HttpsMarker = "https://";

        private readonly string _url;

        public HttpBaseUrl(string url)
        {
            Assert.NotNull(url);
            // The scheme check runs on the raw string before sanitizing, and the string must begin
            // with the exact lowercase prefix.
            Assert.Check(url.StartsWith(HttpMarker) || url.StartsWith(HttpsMarker));

            url = UrlsUtility.Sanitize(url);

            // Ensures the trailing separator that HttpAbsoluteUrl relies on when it joins base and
            // relative parts.
            if (!url.EndsWith('/'))
            {
                url += "/";
            }

            _url = url;
        }

        public override string ToString()
        {
            return _url;
        }

        /// <summary>
        /// Implicit conversion runs the same null and scheme assertions as the constructor.
        /// </summary>
        public static implicit operator HttpBaseUrl(string url)
        {
            return new HttpBaseUrl(url);
        }

        public static implicit operator string(HttpBaseUrl url)
        {
            return url._url;
        }
    }
}
