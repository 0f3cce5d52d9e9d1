/*
 * A configuration source whose Build ignores the builder and returns a new
 * AppDirectoriesConfigurationProvider.
 */
using Microsoft.Extensions.Configuration;

internal sealed class ConfigurationSource : IConfigurationSource
{
    public IConfigurationProvider Build(IConfigurationBuilder builder)
        => new AppDirectoriesConfigurationProvider();
}
