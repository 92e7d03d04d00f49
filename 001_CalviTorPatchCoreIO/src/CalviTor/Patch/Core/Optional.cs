/*
 * Wraps a value that may be absent. HasValue is set by a null check at construction. Value asserts
 * presence before returning, and implicit conversions run both to and from T.
 */
using CalviTor.Patch.Core.Asserts;

namespace CalviTor.Patch.Core
{
    /// <summary>
    /// A value that may be missing; the default instance has none, and a null converts to none.
    /// </summary>
    public readonly struct Optional<T>
    {
        private readonly T? _value;

        public bool HasValue { get; }

        public T Value
        {
            get
            {
                Assert.Check(HasValue);
                return _value!;
            }
        }

        private Optional(T? value)
        {
            _value = value;
            // A null argument gives an empty optional, the same as None(), so an Optional built
            // from a null never reports a value.
            HasValue = value != null;
        }

        public static Optional<T> None()
        {
            return default;
        }

        public static implicit operator Optional<T>(T? value)
        {
            return new Optional<T>(value);
        }

        /// <summary>
        /// Converting an empty optional throws an AssertionException through Value's check.
        /// </summary>
        public static implicit operator T(Optional<T> optional)
        {
            return optional.Value;
        }

        public override string ToString()
        {
            // An empty optional prints None, and a value whose ToString returns null prints an
            // empty string.
            return HasValue ? _value!.ToString() ?? string.Empty : "None";
        }
    }
}
