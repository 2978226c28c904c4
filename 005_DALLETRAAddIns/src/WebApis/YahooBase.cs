using System;
using System.Linq;
using DALLETRA.Configuration;
using DALLETRA.TransformFramework.Features;

namespace DALLETRA.AddIns.WebApis
{
	/// <summary>
	/// Provides a simple base class for Yahoo plugins.
	/// </summary>
	[Serializable]
	public abstract class YahooBase : BusyCoordinator, IConfigurable
	{
		/// <summary>
		/// Each plugin owns its own configurable, and every IConfigurable member below forwards to
		/// it, so the plugin reports the same key, metadata and configured state as its settings.
		/// </summary>
		private YahooConfigurable m_configurable = new YahooConfigurable();

        /// <summary>
        /// Creates an instance of  <see cref="YahooBase"/> class.
        /// </summary>
		protected YahooBase() { }

		/// <summary>
		/// Creates an instance of  <see cref="YahooBase"/> class.
		/// </summary>
		/// <param name="name">The name of this plugin.</param>
		protected YahooBase(string name) : base(name) { }
        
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

		#region Properties

		/// <summary>
		/// Gets the credentials used for accessing the Yahoo web service.
		/// </summary>
		protected string ApplicationId
		{
			// Returns the value copied by PersistValuesForRemoting when present, otherwise the
			// current stored setting.
			get { return m_configurable.ApplicationId; }
		}

		#endregion
	}
}
