/*
 * Guard checks that turn a null value or a false condition into an AssertionException, which is
 * how Optional stops a read of a missing value.
 */
using CalviTor.Patch.Core.Exceptions;

namespace CalviTor.Patch.Core.Asserts
{
    /// <summary>
    /// Checks that throw an <see cref="AssertionException"/> when they fail.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// Passes a fixed default message to the two-argument overload.
        /// </summary>
        public static void NotNull(object? value)
        {
            NotNull(value, "The value is null.");
        }

        public static void NotNull(object? value, string message)
        {
            if (value == null)
            {
                throw new AssertionException(message);
            }
        }

        /// <summary>
        /// Takes no message, so every failed check carries the same fixed text.
        /// </summary>
        public static void Check(bool condition)
        {
            if (!condition)
            {
                throw new AssertionException("The check failed.");
            }
        }
    }
}
