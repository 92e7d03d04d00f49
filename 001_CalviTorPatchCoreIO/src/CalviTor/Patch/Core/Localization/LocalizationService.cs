/*
 * Loads a language's key-to-text table and answers lookups against it. LoadLanguageAsync checks
 * the requested id against a language index, which is downloaded from the configured remote folder
 * and then cached, and swaps in the configured default id when the requested one is not listed. It
 * then prefers a copy saved on disk and otherwise downloads the file, writing the download to disk
 * so a later load can read it locally. Localize reads only the table set by the last successful
 * load. Initialize must run before any load, because it resolves the services every other member
 * uses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalviTor.Patch.Core.Configurations;
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.IO.Files;
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Serialization;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.Localization
{
    public class LocalizationService : BaseService<LocalizationService>, ILocalizationService
    {
        /// <summary>
        /// Cached language index; null until the first GetAvailableLanguages call, then reused
        /// unless a forced fetch replaces it.
        /// </summary>
        private AvailableLanguages _availableLanguages;
        /// <summary>
        /// Null until a load succeeds, so the first LoadLanguageAsync call never takes the early
        /// return.
        /// </summary>
        private string _currentlyLoadedLanguageId;
        /// <summary>
        /// Starts empty, so before any load every Localize call returns its fallback.
        /// </summary>
        private Dictionary<string, string> _languageContent;
        public string CurrentlyLoadedLanguage => _currentlyLoadedLanguageId;

        private IFileService _fileService;
        private IDownloadService _downloadService;
        private IJsonSerializationService _serializationService;
        private IConfigurationService _configurationService;
        private LocalizationConfiguration _configuration;

        public LocalizationService(IRuntimeContext runtimeContext) : base(runtimeContext)
        {
            _languageContent = new Dictionary<string, string>();
        }

        /// <summary>
        /// Resolves the services and reads the configuration once; loads and lookups before this
        /// call would use null fields.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _fileService = GetService<IFileService>();
            _configurationService = GetService<IConfigurationService>();
            _downloadService = GetService<IDownloadService>();
            _serializationService = GetService<IJsonSerializationService>();
            _configuration = GetConfigurationOrDefault();
        }

        private LocalizationConfiguration GetConfigurationOrDefault()
        {
            var configurationMaybe = _configurationService.GetConfiguration<LocalizationConfiguration>();
            if (configurationMaybe.HasValue)
            {
                return configurationMaybe.Value;
            }

            return new LocalizationConfiguration();
        }

        /// <summary>
        /// Returns true when a table was set, from disk or from the network, and false when the
        /// remote download fails; on false the previously loaded table stays in place.
        /// </summary>
        public async Task<bool> LoadLanguageAsync(string languageId, bool forceFetch = false)
        {
            // A request for the already loaded id returns at once, even when forceFetch is set.
            if (languageId == _currentlyLoadedLanguageId)
            {
                return true;
            }

            var availableLanguages = await GetAvailableLanguages(forceFetch);

            // An id missing from the index is replaced by the configured default id, and loading
            // continues with that id.
            if (!availableLanguages.ContainsLanguage(languageId))
            {
                Logger.Warning($"Language [{languageId}] is not included in the available localizations. Language [{_configuration.DefaultLanguageId}] will be used as fallback.");
                languageId = _configuration.DefaultLanguageId;
            }

            // Forcing skips the disk copy, so a stale local file can be replaced by a fresh
            // download.
            if (!forceFetch)
            {
                var localPayloadMaybe = FetchLocalLocalizationPayload(languageId);
                if (localPayloadMaybe.HasValue)
                {
                    SetLanguageContent(languageId, localPayloadMaybe.Value);
                    return true;
                }
            }

            var remotePayloadMaybe = await FetchRemoteLocalizationPayload(languageId);
            if (remotePayloadMaybe.HasValue)
            {
                SetLanguageContent(languageId, remotePayloadMaybe.Value);

                // Saving after a download lets the next non-forced load read the file from disk
                // instead of the network.
                StoreLocalizationLocally(languageId, remotePayloadMaybe.Value);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the local folder name and the language's file name with '/', e.g. folder "loc" and
        /// file "en.json" give "loc/en.json".
        /// </summary>
        private RelativePath GetLocalizationPath(string languageId)
        {
            RelativePath path = StaticLocalizationConfiguration.LocalLocalizationFolderName;
            path = path.Combine(StaticLocalizationConfiguration.GetLocalizationFileName(languageId));

            return path;
        }

        private void StoreLocalizationLocally(string languageId, LocalizationPayload payload)
        {
            RelativePath path = GetLocalizationPath(languageId);

            var content = _serializationService.Serialize(payload);

            _fileService.WriteContent(path, content);
        }

        private void SetLanguageContent(string languageId, LocalizationPayload payload)
        {
            // The payload's dictionary reference is kept as it is, replacing the previous table as
            // a whole.
            _languageContent = payload.Localizations;
            _currentlyLoadedLanguageId = languageId;

            Logger.Info($"Localization set to [{languageId}] language");
        }

        /// <summary>
        /// Builds the same path as GetLocalizationPath. It returns none for a missing or blank
        /// file; otherwise it returns whatever the deserializer returns for the content.
        /// </summary>
        private Optional<LocalizationPayload> FetchLocalLocalizationPayload(string languageId)
        {
            RelativePath localizationPath = StaticLocalizationConfiguration.LocalLocalizationFolderName;
            localizationPath = localizationPath.Combine(StaticLocalizationConfiguration.GetLocalizationFileName(languageId));

            if (!_fileService.Exists(localizationPath))
            {
                Logger.Debug($"No local localization for [{languageId}] language");
                return Optional<LocalizationPayload>.None();
            }

            var content = _fileService.ReadContentAsString(localizationPath);

            if (string.IsNullOrWhiteSpace(content))
            {
                Logger.Debug($"Malformed local localization for [{languageId}] language");
                return Optional<LocalizationPayload>.None();
            }

            return _serializationService.Deserialize<LocalizationPayload>(content);
        }

        private async Task<Optional<LocalizationPayload>> FetchRemoteLocalizationPayload(string languageId)
        {
            // The remote file sits directly under the configured folder URL, with the same file
            // name used on disk.
            HttpAbsoluteUrl url = HttpAbsoluteUrl.From(UrlsUtility.Combine(_configuration.LocalizationFolderUrl,
                StaticLocalizationConfiguration.GetLocalizationFileName(languageId)));

            Logger.Debug($"Trying to fetch localization [{languageId}] from [{url.ToString()}]...");

            var result = await _downloadService.DownloadJsonAsync<LocalizationPayload>(url);

            if (result.IsOk)
            {
                Logger.Debug($"Localization [{languageId}] downloaded successfully");
                return result.Ok;
            }

            Logger.Error($"Failed to download localization [{languageId}]");
            return Optional<LocalizationPayload>.None();
        }

        /// <summary>
        /// Using the key as its own fallback means a missing entry shows the key text instead of
        /// nothing.
        /// </summary>
        public string Localize(string key)
        {
            return Localize(key, key);
        }

        public string Localize(string key, string fallback)
        {
            return _languageContent.GetValueOrDefault(key, fallback);
        }

        /// <summary>
        /// Only checks that the file exists; it neither reads nor parses its content.
        /// </summary>
        public bool LanguageExistsLocally(string languageId)
        {
            RelativePath localizationPath = GetLocalizationPath(languageId);
            return _fileService.Exists(localizationPath);
        }

        /// <summary>
        /// Returns the cached index without awaiting when one exists and forceFetch is false;
        /// otherwise it fetches the index again and caches the result.
        /// </summary>
        public async ValueTask<AvailableLanguages> GetAvailableLanguages(bool forceFetch = false)
        {
            if (!forceFetch)
            {
                if (_availableLanguages is not null)
                {
                    return _availableLanguages;
                }
            }

            AvailableLanguages remoteAvailableLanguages = await FetchRemoteAvailableLanguages();

            // The default one-language index from a failed fetch is cached too, so later
            // non-forced calls keep it until a forced fetch.
            _availableLanguages = remoteAvailableLanguages;
            return remoteAvailableLanguages;


        }

        private async Task<AvailableLanguages> FetchRemoteAvailableLanguages()
        {
            HttpAbsoluteUrl url = HttpAbsoluteUrl.From(UrlsUtility.Combine(_configuration.LocalizationFolderUrl,
                StaticLocalizationConfiguration.LocalizationIndexFile));

            Logger.Debug($"Trying to load localization index from [{url.ToString()}]...");

            var result = await _downloadService.DownloadJsonAsync<AvailableLanguages>(url);

            if (result.IsOk)
            {
                return result.Ok;
            }

            Logger.Error($"Failed to load localization index. Default index loaded.");
            // When the index download fails, only the default language is listed, so every other
            // id falls back during loading.
            return new AvailableLanguages
            {
                Languages = new[]
                {
                    StaticLocalizationConfiguration.DefaultLanguageId
                }
            };
        }
    }
}
