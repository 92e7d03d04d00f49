namespace CalviTor.Patch.Core
{
    public static class Result
    {
        /// <summary>
        /// Same as Result&lt;E&gt;.GetOk, with the error type given at the call.
        /// </summary>
        public static Result<E> Ok<E>()
        {
            return Result<E>.GetOk();
        }
    }
}
