using System;
using System.Linq;
using TweetSharp;
using DALLETRA.AddIns.Properties;
using DALLETRA.Configuration;
using DALLETRA.TransformFramework.Features;

namespace DALLETRA.AddIns.WebApis
{
    using Resources = DALLETRA.AddIns.Properties.Resources;
    /// <summary>
    /// Provides a generalized Twitter (https://twitter.com/) base implementation.
    /// </summary>
    [Serializable]
	public abstract class TwitterBase : BusyCoordinator, IConfigurable
	{
		/// <summary>
		/// Each plugin owns a private configurable holding the four credentials, and the
		/// IConfigurable members below all forward to it.
		/// </summary>
		private TwitterConfigurable m_configurable = new TwitterConfigurable();

		#region Constructors

		/// <summary>
		/// Creates an instance of  <see cref="TwitterBase"/> class.
		/// </summary>
		protected TwitterBase() { }

		/// <summary>
		/// Creates an instance of  <see cref="TwitterBase"/> class.
		/// </summary>
		/// <param name="name">The name of this plugin.</param>
		protected TwitterBase(string name) : base(name) { }

		#endregion
		
		/// <summary>
		/// Creates a new Twitter service.
		/// </summary>
		/// <returns>An instance of a <see cref="TwitterService" />.</returns>
		protected TwitterService CreateService()
		{
			// A new service is built on every call from the credentials current at that moment, so
			// changed settings take effect on the next request.
			var configurable = m_configurable;
			var service = configurable.IsConfigured() 
				? new TwitterService(configurable.ConsumerKey, configurable.ConsumerSecret, configurable.AccessTokenKey, configurable.AccessTokenSecret)
				: null;

			// When any credential is missing, no service is created. The plugin is disabled and
			// the missing-settings error is reported.
			if (service == null)
			{
				SetEnabled(false, true);
				Throw(Resources.ErrMsg_NoApplicationSettings, true);
			}

			// Null is returned only on the unconfigured path.
			return service;
		}

        #region IConfigurable

		/// <summary>
		/// Gets the unique key of this <see cref="IConfigurable" />.  This can be used by the host 
		/// to lookup the configurable.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string Key
        {
			get { return m_configurable.Key; }
		}

		/// <summary>
		/// Gets the description of the current configurable.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string Description
		{
			get { return m_configurable.Description; }
		}

		/// <summary>
		/// Determines whether or not this configurable is configured.  
		/// </summary>
		/// <returns>True if all required parameters are configured.</returns>
		public bool IsConfigured()
		{
			return m_configurable.IsConfigured();
		}

		/// <summary>
		/// Gets the collection of metadata from the given configurable.
		/// </summary>
		/// <returns>The metadata for the given configurable.</returns>
		public IConfigurableMetadata[] GetMetadata()
		{
			return m_configurable.GetMetadata();
		}

		/// <summary>
		/// Sets the value for the given metadata.
		/// </summary>
		/// <param name="name">The name of the metadata.</param>
		/// <param name="value">The value being assigned to the metadata.</param>
		public void SetValue(string name, object value)
		{
			m_configurable.SetValue(name, value);
		}

		/// <summary>
		/// Saves the configurable values to be configured.
		/// </summary>
		public void Save()
		{
			m_configurable.Save();
		}

        #endregion
    }
}
