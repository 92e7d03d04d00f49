namespace CalviTor.Patch.Core
{
    /// <summary>
    /// Either an Ok value or an Error; it converts to true when it is Ok, so a result can be
    /// returned where a success flag is asked for.
    /// </summary>
    public readonly struct Result<T, E>
    {
        private readonly T _ok;
        private readonly E _error;

        public bool IsOk { get; }

        public bool IsError => !IsOk;

        public T Ok => _ok;

        public E Error => _error;

        private Result(bool isOk, T ok, E error)
        {
            IsOk = isOk;
            _ok = ok;
            _error = error;
        }

        public static implicit operator Result<T, E>(T ok)
        {
            return new Result<T, E>(true, ok, default!);
        }

        public static implicit operator Result<T, E>(E error)
        {
            return new Result<T, E>(false, default!, error);
        }

        public static implicit operator bool(Result<T, E> result)
        {
            return result.IsOk;
        }
    }
}
