namespace CalviTor.Patch.Core.Loggers
{
    /// <summary>
    /// Logs like <see cref="Logger{T}"/>, under the same toggle, one message at a time for callers
    /// on several threads.
    /// </summary>
    public static class SynchronizedLogger<T>
    {
        private static readonly object Sync = new object();

        public static void Trace(string message)
        {
            lock (Sync)
            {
                Logger<T>.Trace(message);
            }
        }

        public static void Debug(string message)
        {
            lock (Sync)
            {
                Logger<T>.Debug(message);
            }
        }
    }
}
