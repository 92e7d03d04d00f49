/*
 * Fixes how the URL value types and UrlsUtility normalize addresses. A base URL gains a trailing
 * slash, backslashes turn into forward slashes, and joined segments get exactly one slash between
 * them. A non-HTTP base is rejected with AssertionException.
 */
using CalviTor.Patch.Core.Exceptions;
using CalviTor.Patch.Core.IO.Http;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class UrlsTests
    {
        [Fact]
        public void UrlTypesBuildAbsoluteAddresses()
        {
            var baseUrl = new HttpBaseUrl("http://127.0.0.1:8000/patch");
            // Assigned straight from a string through the type's implicit conversion.
            HttpRelativeUrl relativeUrl = "/builds/1.0";

            Assert.Equal("http://127.0.0.1:8000/patch/", baseUrl.ToString());
            Assert.Equal("http://127.0.0.1:8000/patch/builds/1.0/manifest.json", HttpAbsoluteUrl.From(baseUrl, relativeUrl.Combine("manifest.json")).ToString());
            Assert.Equal("http://127.0.0.1:8000/a/b.json", new HttpAbsoluteUrl("http://127.0.0.1:8000\\a\\b.json").ToString());
            Assert.Equal("http://127.0.0.1:8000/x/y", UrlsUtility.Combine("http://127.0.0.1:8000/x/", "/y"));
        }

        [Fact]
        public void UrlRulesHoldAtTheEdges()
        {
            Assert.Throws<AssertionException>(() => new HttpBaseUrl("ftp://127.0.0.1/"));
            Assert.Equal("/a/b/c", UrlsUtility.CombineMultiple("/a/", "/b\\", "c"));
            // Encode adds the default port 80 when none is given and escapes "+" in the path as
            // %2B.
            Assert.Equal("http://127.0.0.1:80/files/a%2Bb.txt", UrlsUtility.Encode("http://127.0.0.1/files/a+b.txt"));
            // Userinfo is kept, and "+" in the query and the fragment stay as written; only the
            // path's "+" is escaped.
            Assert.Equal("http://user@127.0.0.1:80/files/a%2Bb.txt?token=x+y#part", UrlsUtility.Encode("http://user@127.0.0.1/files/a+b.txt?token=x+y#part"));
        }
    }
}
