/*
 * Holds a single Yahoo application id setting, declared in GetMetadataInternal with a
 * non-empty-string validator and a help link read once from the assembly's app settings.
 * PersistValuesForRemoting caches the value in a field that ApplicationId returns while it is
 * non-null. ClearPersistedRemotingValues resets the field so that ApplicationId reads by name
 * again.
 */
using System;
using System.Reflection;
using DALLETRA.AddIns.Properties;
using DALLETRA.Configuration;
using DALLETRA.Common;

namespace DALLETRA.AddIns.WebApis
{
    using Resources = DALLETRA.AddIns.Properties.Resources;
    [Serializable]
	internal sealed class YahooConfigurable : ConfigurableBase
	{
		private static readonly Uri s_helpUri;
		private static readonly string s_applicationIdName;

		private string m_applicationId;

		static YahooConfigurable()
		{
            s_applicationIdName = "ApplicationId";
			s_helpUri = GetHelpUri();
		}

		private static Uri GetHelpUri()
		{
		    var settings = new AssemblyAppSettings(Assembly.GetAssembly(typeof (YahooConfigurable)));
		    if (settings.Failed)
		    {
		        return null;
		    }

		    var href = settings["YahooApiHelp"];

		    // A null, relative or malformed setting makes new Uri throw; catching it keeps the
		    // static constructor from failing and leaves the help link null.
		    try
		    {
		        return new Uri(href);
		    }
		    catch
		    {
		        return null;
		    }
		}

		/// <summary>
		/// Initializes an instance of the <see cref="YahooConfigurable"/> class.
		/// </summary>
		public YahooConfigurable()
		{
		}

		#region Base overrides

		public override string Description
		{
			get { return Resources.ConfigurableDescription_YahooConfigurable; }
		}

		protected override IConfigurableMetadata[] GetMetadataInternal()
		{
			var validator = new NonEmptyStringValidator();

			return new IConfigurableMetadata[]
				{
					CreateMetadata<string>(s_applicationIdName, validator, Resources.MetadataDescription_YahooApplicationId, s_helpUri)
				};
		}

		protected override void PersistValuesForRemoting()
		{
            m_applicationId = GetValue<string>(s_applicationIdName);
		}

		protected override void ClearPersistedRemotingValues()
		{
			m_applicationId = null;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the application id.
		/// </summary>
		public string ApplicationId
		{
			// Only null falls through to GetValue, so a persisted empty string is returned
			// unchanged.
			get{ return m_applicationId ?? GetValue<string>(s_applicationIdName); }
		}

		#endregion
	}
}
