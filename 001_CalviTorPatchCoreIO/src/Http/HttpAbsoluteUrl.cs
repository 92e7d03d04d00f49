/*
 * Holds an HTTP URL either as one sanitized string or as a base URL plus a relative part, and
 * builds its text only when ToString is called. Because HttpBaseUrl always ends with '/' and
 * HttpRelativeUrl never starts with one, joining the two parts gives exactly one separator.
 * Encoding is applied to the text on every ToString call and is never stored.
 */
namespace CalviTor.Patch.Core.IO.Http
{
    public readonly struct HttpAbsoluteUrl : IUrl
    {
        private readonly HttpBaseUrl _baseUrl;
        private readonly HttpRelativeUrl _relativeUrl;
        private readonly string _absoluteUrl;

        public HttpAbsoluteUrl(HttpBaseUrl baseUrl, HttpRelativeUrl relativeUrl)
        {
            _baseUrl = baseUrl;
            _relativeUrl = relativeUrl;
            _absoluteUrl = null;
        }

        public HttpAbsoluteUrl(string absoluteUrl)
        {
            _baseUrl = default;
            _relativeUrl = default;
            _absoluteUrl = UrlsUtility.Sanitize(absoluteUrl);
        }

        public static HttpAbsoluteUrl From(HttpBaseUrl baseUrl, HttpRelativeUrl relativeUrl)
        {
            return new HttpAbsoluteUrl(baseUrl, relativeUrl);
        }

        public static HttpAbsoluteUrl From(string absoluteUrl)
        {
            return new HttpAbsoluteUrl(absoluteUrl);
        }

        public override string ToString()
        {
            string url;

            if (_absoluteUrl != null)
            {
                url = _absoluteUrl;
            }
            else
            {
                // Plain string joining, e.g. a base ending in "files/" and the relative part
                // "a/b.json" give the base followed directly by "a/b.json".
                url = _baseUrl + _relativeUrl;
            }

            return UrlsUtility.Encode(url);
        }

        public static implicit operator string(HttpAbsoluteUrl url)
        {
            return url.ToString();
        }
    }
}
