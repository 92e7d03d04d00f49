/*
 * Declares loading a language by id, with an optional refetch, and looking up localized strings by
 * key, with or without a fallback, plus the list of languages.
 */
using System.Threading.Tasks;

namespace CalviTor.Patch.Core.Localization
{
    public interface ILocalizationService
    {
        string CurrentlyLoadedLanguage { get; }

        Task<bool> LoadLanguageAsync(string languageId, bool forceFetch = false);

        string Localize(string key);

        string Localize(string key, string fallback);

        bool LanguageExistsLocally(string languageId);

        ValueTask<AvailableLanguages> GetAvailableLanguages(bool forceFetch = false);
    }
}
