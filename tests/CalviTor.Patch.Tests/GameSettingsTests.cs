/*
 * Checks the static GameSettings store against a temporary ini file that is unique to each test
 * and deleted on dispose. One test loads defaults, changes a value and saves it. The other feeds
 * invalid lines and checks that loading rejects them and rewrites the file in registry order.
 */
using CalviTor.Patch.Launcher.Wpf;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class GameSettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, and the GUID gives each one its own file, so tests
        /// never share settings on disk.
        /// </summary>
        private readonly string _settingsPath = Path.Combine(Path.GetTempPath(), "calvitor-settings-" + Guid.NewGuid().ToString("N") + ".ini");

        private string[] SettingLines()
        {
            // Drops every line before the [Settings] header, so other sections don't affect the
            // comparison.
            return File.ReadAllLines(_settingsPath).SkipWhile(line => line != "[Settings]").ToArray();
        }

        public void Dispose()
        {
            File.Delete(_settingsPath);
        }

        [Fact]
        public void SettingsAreLoadedChangedAndSaved()
        {
            // The file doesn't exist yet, so loading fills in defaults and writes them out, which
            // SettingLines then reads.
            GameSettings.Load(_settingsPath);

            Assert.Equal(1, GameSettings.Get("resolution"));
            Assert.Equal(new[] { "Display", "Controls", "Network", "Performance", "Advanced", "Launcher", "_internal" }, GameSettings.GetCategories());
            Assert.Equal(new[] { "fps_cap" }, GameSettings.GetByCategory("Performance").Select(setting => setting.Key));
            Assert.Contains("resolution = 1", SettingLines());

            GameSettings.Set("resolution", 5);
            // An unknown key is ignored: it isn't stored, doesn't survive the save, and reads back
            // as 0.
            GameSettings.Set("unknown_key", 1);
            GameSettings.Save(_settingsPath);
            GameSettings.Load(_settingsPath);

            Assert.Equal(5, GameSettings.Get("resolution"));
            Assert.False(GameSettings.Values.ContainsKey("unknown_key"));
            Assert.Equal(0, GameSettings.Get("unknown_key"));
        }

        [Fact]
        public void InvalidLinesAreIgnoredAndTheFileIsNormalised()
        {
            File.WriteAllLines(_settingsPath, new[]
            {
                "[Other]",
                "fast_boot = 0",
                "[Settings]",
                "resolution = 42",
                "fps_cap = fast",
                "unknown_key = 1",
                "map_background = 2",
                "wasd_remapping=1",
                "_hint_seen_count = 7"
            });

            GameSettings.Load(_settingsPath);

            // fast_boot = 0 sits under [Other], so it is ignored and the default 1 stays.
            Assert.Equal(1, GameSettings.Get("fast_boot"));
            // Rejected values fall back: resolution 42 keeps 1, and both fps_cap = fast and
            // map_background = 2 read 0. Meanwhile wasd_remapping=1 without spaces and
            // _hint_seen_count = 7 are accepted.
            Assert.Equal(1, GameSettings.Get("resolution"));
            Assert.Equal(0, GameSettings.Get("fps_cap"));
            Assert.Equal(0, GameSettings.Get("map_background"));
            Assert.Equal(1, GameSettings.Get("wasd_remapping"));
            Assert.Equal(7, GameSettings.Get("_hint_seen_count"));
            // After loading, the file holds [Settings] followed by every registry key with its
            // current value, one per line in registry order, with unknown keys gone.
            Assert.Equal(GameSettings.Registry.Select(setting => $"{setting.Key} = {GameSettings.Get(setting.Key)}").Prepend("[Settings]"), SettingLines());
        }
    }
}
