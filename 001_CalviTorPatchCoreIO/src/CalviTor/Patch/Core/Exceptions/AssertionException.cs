namespace CalviTor.Patch.Core.Exceptions
{
    /// <summary>
    /// Thrown when an assert of the core fails.
    /// </summary>
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message)
        {
        }
    }
}
