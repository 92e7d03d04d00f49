/*
 * Checks that the localization service fetches a language's JSON, caches it under the work folder
 * and answers lookups from it. A language absent from the index, or an index that cannot be
 * downloaded, falls back to "en". A cached file is read instead of the server unless the fetch is
 * forced. The constructor serves both language bodies for every test, while each test chooses its
 * own index or none.
 */
using CalviTor.Patch.Core.Localization;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class LocalizationTests : RuntimeTestBase
    {
        private ILocalizationService Localization => Get<ILocalizationService>();

        /// <summary>
        /// Builds the path where the tests expect a cached language file, e.g. "it" gives
        /// WorkFolder/localizations/it.json. The last test writes files here to seed the cache
        /// before any load.
        /// </summary>
        private string CachePath(string languageId)
        {
            return Path.Combine(WorkFolder, "localizations", languageId + ".json");
        }

        public LocalizationTests()
        {
            Server.Serve("localization/en.json", "{ \"Localizations\": { \"welcome\": \"Welcome\" } }");
            Server.Serve("localization/it.json", "{ \"Localizations\": { \"welcome\": \"Benvenuto\" } }");
        }

        [Fact]
        public async Task LoadLanguageFetchesAndCachesIt()
        {
            Server.Serve("localization/index.json", "{ \"Languages\": [ \"en\", \"it\" ] }");

            Assert.True(await Localization.LoadLanguageAsync("it"));

            Assert.Equal("it", Localization.CurrentlyLoadedLanguage);
            Assert.Equal("Benvenuto", Localization.Localize("welcome"));
            // An unknown key comes back as the key itself unless a fallback text is passed, as the
            // next line shows.
            Assert.Equal("missing", Localization.Localize("missing"));
            Assert.Equal("fallback", Localization.Localize("missing", "fallback"));
            Assert.True(Localization.LanguageExistsLocally("it"));
            // Only the language actually fetched is stored locally; "en" was never loaded in this
            // test.
            Assert.False(Localization.LanguageExistsLocally("en"));
        }

        [Fact]
        public async Task LanguageMissingFromTheIndexFallsBackToTheDefault()
        {
            Server.Serve("localization/index.json", "{ \"Languages\": [ \"en\" ] }");

            // Still expected to return true: loading the default in place of the requested
            // language counts as success.
            Assert.True(await Localization.LoadLanguageAsync("it"));

            Assert.Equal("en", Localization.CurrentlyLoadedLanguage);
            Assert.Equal("Welcome", Localization.Localize("welcome"));
        }

        [Fact]
        public async Task FailedIndexDownloadGivesTheDefaultOnlyIndex()
        {
            // No index is served in this test, so the request fails and the service is expected to
            // report only the default language.
            Assert.Equal(new[] { "en" }, (await Localization.GetAvailableLanguages()).Languages);
            Assert.True(await Localization.LoadLanguageAsync("it"));
            Assert.Equal("en", Localization.CurrentlyLoadedLanguage);
        }

        [Fact]
        public async Task CachedLanguageIsUsedWithoutTheServerUnlessFetchIsForced()
        {
            Server.Serve("localization/index.json", "{ \"Languages\": [ \"en\", \"it\" ] }");
            Directory.CreateDirectory(Path.Combine(WorkFolder, "localizations"));
            File.WriteAllText(CachePath("en"), "{ \"Localizations\": { \"welcome\": \"Cached welcome\" } }");
            File.WriteAllText(CachePath("it"), "{ \"Localizations\": { \"welcome\": \"Old benvenuto\" } }");

            Assert.True(await Localization.LoadLanguageAsync("en"));
            Assert.Equal("Cached welcome", Localization.Localize("welcome"));
            // Zero hits proves the seeded en.json was read from disk without contacting the
            // server.
            Assert.Equal(0, Server.Hits("localization/en.json"));

            // forceFetch skips the stale cached "it" file; the assertions below check that the
            // fresh body is used and also written back to the cache.
            Assert.True(await Localization.LoadLanguageAsync("it", forceFetch: true));
            Assert.Equal("Benvenuto", Localization.Localize("welcome"));
            Assert.Equal(1, Server.Hits("localization/it.json"));
            Assert.Contains("Benvenuto", File.ReadAllText(CachePath("it")));
        }
    }
}
