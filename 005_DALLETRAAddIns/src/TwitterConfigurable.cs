/*
 * Holds the four Twitter credential settings as a configurable. GetMetadataInternal declares each
 * name with a non-empty-string validator and an optional help link, and the four properties read
 * values back by the same names. PersistValuesForRemoting copies the current values into fields,
 * which the properties return while they are non-null. ClearPersistedRemotingValues nulls those
 * fields so that reads go back to GetValue.
 */
using System;
using System.Reflection;
using DALLETRA.AddIns.Properties;
using DALLETRA.Configuration;
using DALLETRA.Common;

namespace DALLETRA.AddIns
{
	using Resources = DALLETRA.AddIns.Properties.Resources;
	/// <summary>
	/// Provides a <see cref="ConfigurableBase"/> for Twitter web services for 
	/// <see cref="TweetSharp"/>.
	/// </summary>
	[Serializable]
	internal sealed class TwitterConfigurable : ConfigurableBase
	{
		private static readonly Uri s_helpUri;
		private static readonly string s_consumerKeyName;
		private static readonly string s_consumerSecretName;
		private static readonly string s_accessTokenKeyName;
		private static readonly string s_accessTokenSecretName;

		private string m_consumerKey;
		private string m_consumerSecret;
		private string m_accessTokenKey;
		private string m_accessTokenSecret;

        static TwitterConfigurable()
		{
            s_consumerKeyName = "ConsumerKey";
			s_consumerSecretName = "ConsumerSecret";
		    s_accessTokenKeyName = "AccessTokenKey";
		    s_accessTokenSecretName = "AccessTokenSecret";
			// Runs once per type, so a missing setting or an unparsable link leaves s_helpUri null
			// for good, and every metadata entry then gets a null help link.
			s_helpUri = GetHelpUri();
		}

		private static Uri GetHelpUri()
		{
		    var settings = new AssemblyAppSettings(Assembly.GetAssembly(typeof (TwitterConfigurable)));
		    if (settings.Failed)
		    {
		        return null;
		    }

		    var href = settings["TwitterApiHelp"];

		    // new Uri throws on a null, relative or malformed string; catching it returns null
		    // instead of letting the static constructor fail.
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
		/// Initializes an instance of the <see cref="TwitterConfigurable"/> class.
		/// </summary>
		public TwitterConfigurable()
		{
		}

		#region Base overrides

		public override string Description
		{
			get { return Resources.ConfigurableDescription_TwitterConfigurable; }
		}

		protected override IConfigurableMetadata[] GetMetadataInternal()
		{
			// One validator instance is shared by all four entries, and the same static name
			// fields key both this metadata and the GetValue lookups.
			var validator = new NonEmptyStringValidator();

			return new IConfigurableMetadata[]
				{
					CreateMetadata<string>(s_consumerKeyName, validator, Resources.MetadataDescription_TwitterConsumerKey, s_helpUri),
                    CreateMetadata<string>(s_consumerSecretName, validator, Resources.MetadataDescription_TwitterConsumerSecret, s_helpUri),
                    CreateMetadata<string>(s_accessTokenKeyName, validator, Resources.MetadataDescription_TwitterAccessTokenKey, s_helpUri),
                    CreateMetadata<string>(s_accessTokenSecretName, validator, Resources.MetadataDescription_TwitterAccessTokenSecret, s_helpUri)

                };
		}

		protected override void PersistValuesForRemoting()
		{
            m_consumerKey = GetValue<string>(s_consumerKeyName);
            m_consumerSecret = GetValue<string>(s_consumerSecretName);
            m_accessTokenKey = GetValue<string>(s_accessTokenKeyName);
            m_accessTokenSecret = GetValue<string>(s_accessTokenSecretName);
		}

		protected override void ClearPersistedRemotingValues()
		{
			m_consumerKey = null;
			m_consumerSecret = null;
		    m_accessTokenKey = null;
		    m_accessTokenSecret = null;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the consumer key.
		/// </summary>
		public string ConsumerKey
		{
			// Only a null field falls through to a lookup by name, so a persisted empty string is
			// returned as is.
			get{ return m_consumerKey ?? GetValue<string>(s_consumerKeyName); }
		}

		/// <summary>
		/// Gets the consumer secret.
		/// </summary>
		public string ConsumerSecret
		{
			get{ return m_consumerSecret ?? GetValue<string>(s_consumerSecretName); }
		}

		/// <summary>
		/// Gets the access token key.
		/// </summary>
		public string AccessTokenKey
		{
			get { return m_accessTokenKey ?? GetValue<string>(s_accessTokenKeyName); }
		}

		/// <summary>
		/// Gets the access token secret. 
		/// </summary>
		public string AccessTokenSecret
		{
			get { return m_accessTokenSecret ?? GetValue<string>(s_accessTokenSecretName); }
		}

		#endregion
	}
}
