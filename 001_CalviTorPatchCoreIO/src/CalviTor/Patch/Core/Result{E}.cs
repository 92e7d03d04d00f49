namespace CalviTor.Patch.Core
{
    /// <summary>
    /// The result of an operation that gives no value: Ok, or an Error.
    /// </summary>
    public readonly struct Result<E>
    {
        private readonly E _error;

        public bool IsOk { get; }

        public bool IsError => !IsOk;

        public E Error => _error;

        private Result(bool isOk, E error)
        {
            IsOk = isOk;
            _error = error;
        }

        public static Result<E> GetOk()
        {
            return new Result<E>(true, default!);
        }

        public static implicit operator Result<E>(E error)
        {
            return new Result<E>(false, error);
        }
    }
}
