namespace CalviTor.Patch.Core.Versioning
{
    /// <summary>
    /// A version known by its text alone, such as "1.0".
    /// </summary>
    public class VersionText : IVersion
    {
        private readonly string _text;

        public VersionText(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
