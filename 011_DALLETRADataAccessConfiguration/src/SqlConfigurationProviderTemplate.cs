/*
 * Offers a SQL-backed configuration provider to the provider selector. It reports a name,
 * description and provider type, and creates providers with the helper's factory type name.
 * Because ProvidersRequireSetup returns true, Setup is where a provider's connection string is
 * filled in, using an optional imported service.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.DataAccess;
using DALLETRA.Resources;

namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// Makes <see cref="SqlConfigurationProvider"/>s; exported so the provider selector lists it.
    /// Setup asks the "SqlConnectionStringProvider" service for the configuration database's
    /// connection string.
    /// </summary>
    [Export(typeof(IConfigurationProviderTemplate))]
    public sealed class SqlConfigurationProviderTemplate : IConfigurationProviderTemplate
    {
        /// <summary>
        /// AllowDefault = true makes composition leave this null instead of failing when no
        /// matching export exists, which is why Setup checks it.
        /// </summary>
        [Import("SqlConnectionStringProvider", typeof(IConnectionStringProvider), AllowDefault = true)]
        public IConnectionStringProvider ConnectionStringProvider { get; set; }

        #region IConfigurationProviderTemplate Members
        public string Name
        {
            get { return TextResources.ProviderName_SqlConfigurationProvider; }
        }

        public string Description
        {
            get { return TextResources.ProviderDescription_SqlConfigurationProvider; }
        }

        public Type ProviderType
        {
            get { return typeof(SqlConfigurationProvider); }
        }

        public IConfigurationProvider Create()
        {
            return new SqlConfigurationProvider(SqlConfigurationHelper.ProviderFactoryTypeName);
        }

        public bool ProvidersRequireSetup
        {
            get { return true; }
        }

        /// <summary>
        /// False when the provider is not a SqlConfigurationProvider, no connection string service
        /// is available or the user cancels.
        /// </summary>
        public bool Setup(IConfigurationProvider provider)
        {
            SqlConfigurationProvider sqlProvider = provider as SqlConfigurationProvider;
            // Copied to a local so the null check and the call below use the same instance, even
            // if the property is reassigned in between.
            IConnectionStringProvider connectionStringProvider = ConnectionStringProvider;
            if (sqlProvider == null || connectionStringProvider == null)
            {
                return false;
            }

            // The provider's current connection string is passed as the starting value, together
            // with Name.
            ConnectionStringProviderResult result = connectionStringProvider.GetConnectionString(sqlProvider.ConnectionString, Name);
            // A null or unaccepted result leaves the provider's connection string as it was.
            if (result == null || !result.Accepted)
            {
                return false;
            }

            sqlProvider.ConnectionString = result.ConnectionString;
            return true;
        }
        #endregion
    }
}
