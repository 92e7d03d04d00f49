namespace CalviTor.Patch.Core.Loggers
{
    /// <summary>
    /// Logs under the category of T, named after it; each T is toggled on or off on its own and
    /// starts on.
    /// </summary>
    public static class Logger<T>
    {
        private static bool _enabled = true;

        public static void Toggle(bool enabled)
        {
            _enabled = enabled;
        }

        public static void Trace(string message)
        {
            Write("Trace", message);
        }

        public static void Debug(string message)
        {
            Write("Debug", message);
        }

        public static void Warning(string message)
        {
            Write("Warning", message);
        }

        public static void Error(string message)
        {
            Write("Error", message);
        }

        public static void Error(string message, Exception exception)
        {
            Write("Error", $"{message}: {exception.GetType().Name}: {exception.Message}");
        }

        private static void Write(string level, string message)
        {
            if (_enabled)
            {
                Logger.Write(level, typeof(T).Name, message);
            }
        }
    }
}
