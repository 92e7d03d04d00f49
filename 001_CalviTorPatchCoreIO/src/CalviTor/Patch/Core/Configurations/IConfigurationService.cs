namespace CalviTor.Patch.Core.Configurations
{
    public interface IConfigurationService
    {
        /// <summary>
        /// None when no configuration of type T was set.
        /// </summary>
        Optional<T> GetConfiguration<T>();
    }
}
