using System.Collections.Generic;

namespace CalviTor.Patch.Core.Localization
{
    /// <summary>
    /// One language file: each key with its text.
    /// </summary>
    public class LocalizationPayload
    {
        public Dictionary<string, string> Localizations { get; set; } = new Dictionary<string, string>();
    }
}
