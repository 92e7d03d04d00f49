/*
 * Wraps the path part of a URL, sanitized and with one leading '/' removed, so it can follow an
 * HttpBaseUrl that already ends with '/'.
 */
using CalviTor.Patch.Core.Asserts;

namespace CalviTor.Patch.Core.IO.Http
{
    public readonly struct HttpRelativeUrl : IUrl
    {
        private readonly string _url;

        public HttpRelativeUrl(string url)
        {
            Assert.NotNull(url);

            url = UrlsUtility.Sanitize(url);

            // Only a single leading slash is removed, e.g. "/a/b" becomes "a/b".
            if (url.StartsWith('/'))
            {
                url = url.Substring(1);
            }

            _url = url;
        }

        public override string ToString()
        {
            return _url;
        }

        public static implicit operator HttpRelativeUrl(string path)
        {
            return new HttpRelativeUrl(path);
        }

        public static implicit operator string(HttpRelativeUrl path)
        {
            return path._url;
        }

        public HttpRelativeUrl Combine(HttpRelativeUrl path)
        {
            // The combined string converts back through the implicit operator, so it is sanitized
            // again and any single leading slash is stripped.
            return UrlsUtility.Combine(_url, path._url);
        }
    }
}
