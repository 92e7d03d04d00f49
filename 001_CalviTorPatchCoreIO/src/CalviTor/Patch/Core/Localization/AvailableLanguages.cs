using System;

namespace CalviTor.Patch.Core.Localization
{
    /// <summary>
    /// The server's localization index: the ids of the languages it holds, such as "en".
    /// </summary>
    public class AvailableLanguages
    {
        public string[] Languages { get; set; } = Array.Empty<string>();

        public bool ContainsLanguage(string languageId)
        {
            return Array.IndexOf(Languages, languageId) >= 0;
        }
    }
}
