namespace CalviTor.Patch.Core.Loggers
{
    /// <summary>
    /// Writes one console line per message, starting with its level, as "[Warning] text".
    /// </summary>
    public static class Logger
    {
        public static void Trace(string message)
        {
            Write("Trace", null, message);
        }

        public static void Debug(string message)
        {
            Write("Debug", null, message);
        }

        public static void Info(string message)
        {
            Write("Info", null, message);
        }

        public static void Warning(string message)
        {
            Write("Warning", null, message);
        }

        public static void Error(string message)
        {
            Write("Error", null, message);
        }

        /// <summary>
        /// A category, when given, follows the level, as "[Debug] [DownloadService] text".
        /// </summary>
        internal static void Write(string level, string? category, string message)
        {
            Console.WriteLine(category == null ? $"[{level}] {message}" : $"[{level}] [{category}] {message}");
        }
    }
}
