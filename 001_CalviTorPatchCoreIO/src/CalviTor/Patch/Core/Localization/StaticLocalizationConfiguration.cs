namespace CalviTor.Patch.Core.Localization
{
    /// <summary>
    /// Names shared by the server and the local cache; "en" is cached as "localizations/en.json".
    /// </summary>
    public static class StaticLocalizationConfiguration
    {
        public static string DefaultLanguageId = "en";
        public static string LocalLocalizationFolderName = "localizations";
        public static string LocalizationIndexFile = "index.json";

        public static string GetLocalizationFileName(string languageId)
        {
            return languageId + ".json";
        }
    }
}
