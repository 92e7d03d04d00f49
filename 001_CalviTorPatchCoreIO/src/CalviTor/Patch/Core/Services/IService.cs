namespace CalviTor.Patch.Core.Services
{
    public interface IService
    {
        /// <summary>
        /// Called once every service of the context is registered, so peers can be looked up.
        /// </summary>
        void Initialize();

        void ToggleLogging(bool enabled);
    }
}
