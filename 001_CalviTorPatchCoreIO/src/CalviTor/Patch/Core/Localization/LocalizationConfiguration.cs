namespace CalviTor.Patch.Core.Localization
{
    /// <summary>
    /// Read from the configuration service; LocalizationFolderUrl is the server folder holding the
    /// index and the language files.
    /// </summary>
    public class LocalizationConfiguration
    {
        public string DefaultLanguageId { get; set; } = StaticLocalizationConfiguration.DefaultLanguageId;

        public string LocalizationFolderUrl { get; set; } = string.Empty;
    }
}
