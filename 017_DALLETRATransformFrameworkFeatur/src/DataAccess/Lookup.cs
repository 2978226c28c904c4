/*
 * Feature that answers queries from a lookup table fetched through a resource provider. Setting
 * Provider runs Configure, which loads the table and registers one operation whose arguments are
 * the table's input parameters. It also makes one output socket per output parameter, passing
 * socket additions and removals to the base through GetChangingSockets. On Invoke the table is
 * loaded if needed, client-set inputs are copied into an InputParameterSet by typed helpers, and
 * Find's result either fires each output socket or fires NoMatch, optionally through a results
 * cache. The serialisation hooks decide whether the loaded table travels inside the serialised
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using DALLETRA.Lookup;
using DALLETRA.ResourceProvision;
using DALLETRA.Serialization;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Lookup.ResourceProviders;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
	[Serializable]
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Lookup", DescriptionKey = "Description_Lookup")]
	[FeatureCategory(typeof(TextResources), "Category_DataAccess")]
	[FeatureConnectorDescription("NoMatch", typeof(TextResources), "FCD_Lookup_NoMatch")]
	public class Lookup : OperationInvoker
	{
		/// <summary>
		/// Filled on first use by NoMatchSocket; because it is not serialised, it is looked up
		/// again by name after deserialisation.
		/// </summary>
		[NonSerialized]
		private ISocket m_noMatchSocket;

		[OptionalField]
		private IResourceProvider<ILookupTable> m_provider;

		/// <summary>
		/// When non-null after deserialisation, OnInstanceDeserialization turns it into a
		/// FileBasedLookupProvider and then sets it back to null.
		/// </summary>
		private string m_path; // For legacy deserialization

		/// <summary>
		/// Read only in OnSerializing, where it decides whether a remoting copy carries the table.
		/// </summary>
		private bool m_preLoadTable;

		[OptionalField]
		private bool m_saveTable;

		/// <summary>
		/// Both socket arrays are non-null only inside the try block of
		/// ConfigureWithNonNullProvider; GetChangingSockets hands them out, and they are null at
		/// any other time.
		/// </summary>
		[NonSerialized]
		private ISocket[] m_socketsToRemove;
		[NonSerialized]
		private ISocket[] m_socketsToAdd;
		/// <summary>
		/// Keyed by ArgInfo; GetSocket returns the stored socket for a key it already holds, so an
		/// output that keeps its key also keeps the same socket instance.
		/// </summary>
		[NonSerialized]
		private Dictionary<ArgInfo, ISocket> m_dynamicSockets;

		/// <summary>
		/// Serialised list of the current output parameters; entry i pairs with entry i of
		/// m_opsHelpers and with its socket in m_dynamicSockets.
		/// </summary>
		private ArgInfo[] m_outputArgInfos;
		/// <summary>
		/// True when OnSerializing loaded the table only to ship it over remoting, so OnSerialized
		/// drops the local copy again.
		/// </summary>
		[NonSerialized]
		private bool m_preloadedWhileRemoting;

		/// <summary>
		/// Volatile so the double-checked load in LoadLookupTableIfNecessary can be read outside
		/// the lock; null means not loaded yet, or the load failed.
		/// </summary>
		[NonSerialized]
		[StateSignature(true)]
		private volatile ILookupTable m_lookupTable;
		/// <summary>
		/// Serialised carrier for the table. It is set in OnSerializing, cleared in OnSerialized,
		/// and read once by OnInstanceDeserialization.
		/// </summary>
		private ILookupTable m_preLoadedlookupTable;
		[NonSerialized]
		private volatile ArgInfo[] m_inputArgInfos;

		private bool m_cacheResults;
		[NonSerialized]
		private volatile Dictionary<ParameterSettingGroup, OutputParameterSet> m_resultsCache;

		// Lazily-created helpers
		[NonSerialized]
		private volatile ParameterSetHelper[] m_opsHelpers;
		/// <summary>
		/// Entry i of each helper array is built for entry i of the arg-info array it came from;
		/// Configure sets both arrays to null so they are rebuilt for a new table.
		/// </summary>
		[NonSerialized]
		private volatile ParameterSetHelper[] m_ipsHelpers;

		public Lookup()
		{ }

		public Lookup(string name)
			: base(name)
		{ }
		#region NoMatchSocket

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			// Fired by OutputResults when Find returns null.
			AddSocket("NoMatch");
		}

		protected ISocket NoMatchSocket
		{
			get
			{
				return m_noMatchSocket ?? (m_noMatchSocket = GetSocketByName("NoMatch"));
			}
		}

		#endregion
		#region InvokePlug name and non-serialised state

		protected override string InvokePlugUserName
		{
			get
			{
				return "Find";
			}
		}

		protected override void InitialiseNonSerialisedState()
		{
			base.InitialiseNonSerialisedState();
			// GetSocket and OnInstanceDeserialization both write into this map, so it has to exist
			// before either runs.
			m_dynamicSockets = new Dictionary<ArgInfo, ISocket>();
		}
		#endregion

		[Browsable(false)]
		public IResourceProvider<ILookupTable> Provider
		{
			get
			{
				return m_provider;
			}
			set
			{
				m_provider = value;
				// Clearing the table first makes Configure load a fresh one from the new provider
				// rather than reuse the old one.
				m_lookupTable = null;
				Configure(value);
			}
		}

		[LocalizedDescription(typeof(TextResources), "LD_Lookup_ProviderAndType")]
		[DisplayName("Provider")]
		public ProviderAndType ProviderAndType
		{
			get
			{
				var provider = this.Provider;
				return (provider == null)
					? new ProviderAndType(typeof(ILookupTable))
					: new ProviderAndType(provider);
			}

			set
			{
				// A provider that is not an IResourceProvider<ILookupTable> becomes null, which
				// Configure handles like a blanked provider by clearing the sockets.
				Provider = value.Provider as IResourceProvider<ILookupTable>;
			}
		}

		#region Refresh

		/// <summary>
		/// Refreshes with the specified strategy.
		/// </summary>
		/// <param name="strategy">The strategy.</param>
        /// <param name="cancel">The cancel.</param>
		public override void Refresh(RefreshStrategy strategy, Func<bool> cancel)
		{
			// Preserve keeps any table already loaded; strategies not listed here also leave
			// everything unchanged.
			switch (strategy)
			{
				case RefreshStrategy.Preserve:
					break;

				case RefreshStrategy.Reset:
					// We discard any previously loaded lookup table: this will
					// make sure we re-invoke the underlying provider.
					m_lookupTable = null;
					Configure(Provider);
					break;
			}
		}
		#endregion
		#region Behaviour

		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		[LocalizedDescription(typeof(TextResources), "LD_Lookup_PreLoadTable")]
		[DefaultValue(false)]
		public bool PreLoadTable
		{
			get
			{
				return m_preLoadTable;
			}
			set
			{
				m_preLoadTable = value;
			}
		}

		[LocalizedDescription(typeof(TextResources), "LD_Lookup_SaveTable")]
		[DefaultValue(false)]
		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		public bool SaveTable
		{
			get
			{
				return m_saveTable;
			}

			set
			{
				m_saveTable = value;

				// We discard any previously loaded lookup table: this will
				// make sure we re-invoke the underlying provider later on,
				// which is important if the user has switched from "save" to "don't save"
				if (value == false)
				{
					m_lookupTable = null;
				}
			}
		}
		#endregion
		#region Configure()

		protected override void Clear()
		{
			base.Clear();

			// The old output infos are needed to find the sockets to remove, so they are only
			// forgotten after ApiChangeController has removed those sockets.
			var outputSocketsToRemove = GetSockets(m_outputArgInfos);

			var controller = new ApiChangeController(this);
			controller.ChangeApi(null, outputSocketsToRemove, null, null, true);

			m_outputArgInfos = null;
			m_lookupTable = null;
		}

		[Browsable(false)]
		[StateSignature(false)]
		public override string SelectedOperation
		{
			get
			{
				return base.SelectedOperation;
			}
			set
			{
				base.SelectedOperation = value;
			}
		}

		private void Configure(IResourceProvider<ILookupTable> provider)
		{
			// Discard the cached helper objects so that we force the
			// (re-)creation of new ones the next time around.
			m_ipsHelpers = null;
			m_opsHelpers = null;
			m_inputArgInfos = null;
			m_resultsCache = null;

			// If the provider is null, that means that the user has blanked out
			// the information on what resource provider to use to find a lookup
			// table... or we're in the middle of deserialising the object.
			if (provider == null)
			{
				Clear();
				return;
			}

			ConfigureWithNonNullProvider(provider);
		}

		private void ConfigureWithNonNullProvider(IResourceProvider<ILookupTable> provider)
		{
			// Any failure from the provider comes back as null, and the feature is then cleared as
			// if it had no provider.
			ILookupTable lt = LoadLookupTable(provider);
			if (lt == null)
			{
				Clear();
				return;
			}

			ArgInfo[] inputInfos = CreateArgInfos(lt.InputParameters);

			// The name alternates between O1 and O2: with O1 registered the new one is O2, and
			// with none (null) it is O1. This lets the new operation be registered before the old
			// one is removed.
			string oldOpName = GetRegisteredOperationNames().FirstOrDefault();
			string newOpName = CreateNewOpName(oldOpName);

			ArgInfo[] outputInfos = CreateArgInfos(lt.OutputParameters);

			ISocket[] newSockets = GetSockets(outputInfos);
			ISocket[] oldSockets = GetSockets(m_outputArgInfos);
			// Example: if the old sockets are {A,B} and the new ones are {B,C}, then A is removed,
			// C is added and B stays, because GetSocket returned the same B both times.
			m_socketsToRemove = oldSockets.Except(newSockets).ToArray();
			m_socketsToAdd = newSockets.Except(oldSockets).ToArray();

			try
			{
				// GetChangingSockets only reports the socket changes computed above during calls
				// made inside this try; the finally block resets the fields even if a call throws.
				RegisterOperation(newOpName, inputInfos);
				DeregisterOperation(oldOpName);
				// Set only after both calls return, so if registration throws, the previous output
				// infos are kept.
				m_outputArgInfos = outputInfos;
			}
			finally
			{
				m_socketsToRemove = m_socketsToAdd = null;
			}
		}

		protected override void GetChangingSockets(string oldSelectedOp, string newSelectedOp, string[] plugNames, out ISocket[] toRemove, out ISocket[] toAdd)
		{
			toRemove = m_socketsToRemove;
			toAdd = m_socketsToAdd;
		}

		private ArgInfo[] CreateArgInfos(KeyValuePair<string, Type>[] kvps)
		{
			// One ArgInfo per key/type pair, in the same order the table lists them.
			return kvps.Select(i => new ArgInfo { Name = i.Key, Type = i.Value }).ToArray();
		}

		private ISocket[] GetSockets(ArgInfo[] infos)
		{
			ISocket[] sockets;
			// Null infos (nothing configured yet) give an empty array, so the Except calls and
			// Clear get an empty list and not a null.
			if (infos != null)
			{
				sockets = new ISocket[infos.Length];
				for (int i = 0; i < infos.Length; ++i)
				{
					sockets[i] = GetSocket(infos[i]);
				}
			}
			else
			{
				sockets = new ISocket[0];
			}

			return sockets;
		}

		private ISocket GetSocket(ArgInfo info)
		{
            ISocket socket;
			if (!m_dynamicSockets.TryGetValue(info, out socket))
			{
                // The socket's type and both names come from the parameter, so each output
                // parameter becomes a typed socket named after it.
                socket = CreateSocket(info.Type, info.Name, info.Name);
				m_dynamicSockets[info] = socket;
			}

			return socket;
		}

		/// <summary>
		/// Helps to generate a new operation name that differs from the current one.
		/// </summary>
		/// <param name="existingOpName">The operation name that already exists on the host, can be null.</param>
		/// <returns>A new operation name that differs from <paramref name="existingOpName"/>.</returns>
		private static string CreateNewOpName(string existingOpName)
		{
			// Only the exact value "O1" maps to "O2"; null and every other name map to "O1".
			switch (existingOpName)
			{
				case "O1":
					return "O2";

				default:
					return "O1";
			}
		}

		private static ILookupTable LoadLookupTable(IResourceProvider<ILookupTable> provider)
		{
			ILookupTable lt;
			// A thrown exception and a result marked Failed both come back as null, so callers
			// treat them the same as no table.
			try
			{
				var result = provider.GetResource();
				lt = result.Failed ? null : result.Resource;
			}
			catch
			{
				lt = null;
			}

			return lt;
		}
        #endregion

        #region De/Serialisation

		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// SaveTable ships the table every time, loading it first if needed. Remoting with
			// PreLoadTable loads and ships it, but only for this call. A clone ships whatever is
			// already loaded, possibly null, without loading. In all other cases nothing is
			// shipped.
			if (this.SaveTable)
			{
				LoadLookupTableIfNecessary();
				m_preloadedWhileRemoting = false;
				m_preLoadedlookupTable = m_lookupTable;
			}
			else if ((context.State & StreamingContextStates.Remoting) != 0 && PreLoadTable)
			{
				LoadLookupTableIfNecessary();
				m_preloadedWhileRemoting = true;
				m_preLoadedlookupTable = m_lookupTable;
			}
			else if ((context.State & StreamingContextStates.Clone) != 0)
			{
				m_preloadedWhileRemoting = false;
				m_preLoadedlookupTable = m_lookupTable;
			}
			else
			{
				m_preLoadedlookupTable = null;
			}
		}

		[OnSerialized]
		private void OnSerialized(StreamingContext context)
		{
			// After a remoting-only preload the local table is dropped, so this object reloads it
			// on demand, as it would have without the preload.
			m_preLoadedlookupTable = null;
			if (m_preloadedWhileRemoting)
			{
				m_lookupTable = null;
			}
		}

        #endregion

		#region LoadLookupTable()

		private void LoadLookupTableIfNecessary()
		{
			// Double-checked lock: the second null test stops two threads from both calling the
			// provider. The table stays null if there is no provider or the load fails.
			if (m_lookupTable == null)
			{
				lock (SyncLock)
				{
					if (m_lookupTable == null)
					{
						var provider = Provider;
						if (provider != null)
						{
							m_lookupTable = LoadLookupTable(provider);
						}
					}
				}
			}
		}
		#endregion

		protected override void OnInstanceDeserialization(StreamingContext context)
		{
			base.OnInstanceDeserialization(context);

			// Converts the serialised file path into a file-based lookup provider.
			if (m_path != null)
			{
				// Convert deserialised file path to a file-based lookup provider
				var filePath = new FilePath { Path = m_path };
				m_provider = new FileBasedLookupProvider { FilePath = filePath };
				m_path = null;
			}

			// Adopts the table shipped in the stream, or null if none was shipped; the carrier is
			// then released.
			m_lookupTable = m_preLoadedlookupTable;
			m_preLoadedlookupTable = null;

			if (m_outputArgInfos != null)
			{
				// Rebuilds the non-serialised socket map by matching each output name to an
				// existing socket; First throws if no socket has that name.
				var sockets = GetSockets();
				foreach (var ai in m_outputArgInfos)
				{
					m_dynamicSockets[ai] = sockets.First(s => s.Name == ai.Name);
				}
			}
		}

		#region GetInputArgInfos()

		private ArgInfo[] GetInputArgInfos()
		{
			// Cached from the selected operation's arguments; Configure resets the cache to null
			// when the table changes.
			if (m_inputArgInfos == null)
			{
				lock (SyncLock)
				{
					if (m_inputArgInfos == null)
					{
						m_inputArgInfos = GetArgsForSelectedOperation();
					}
				}
			}

			return m_inputArgInfos;
		}
		#endregion

		#region CacheResults

		[DefaultValue(false)]
		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		[LocalizedDescription(typeof(TextResources), "LD_Lookup_CacheResults")]
		public bool CacheResults
		{
			get
			{
				return m_cacheResults;
			}
			set
			{
				m_cacheResults = value;
			}
		}

		private Dictionary<ParameterSettingGroup, OutputParameterSet> GetResultsCache()
		{
			// Created lazily under SyncLock; Configure discards it, so results from an earlier
			// table are not reused.
			if (m_resultsCache == null)
			{
				lock (SyncLock)
				{
					if (m_resultsCache == null)
					{
						m_resultsCache = new Dictionary<ParameterSettingGroup, OutputParameterSet>();
					}
				}
			}

			return m_resultsCache;
		}
		#endregion

		protected override string NoSelectedOperationErrorText
		{
			get
			{
				// If the Provider property is null, it means the user hasn't yet selected
				// a resource provider to use, hence the first message; we, otherwise,
				// if we receive the invocation we know the provider must be properly configured,
				// but we still have to report an error - as we don't know what operation to
				// invoke - and so the second message is used.
				return Provider == null ? TextResources.ErrMsg_NoLookupTableProviderSelected : TextResources.ErrMsg_ImproperlyConfiguredLookupTableProvider;
			}
		}

		protected override void Invoke(string operationName, ParameterSetting[] settings)
		{
			LoadLookupTableIfNecessary();
			if (m_lookupTable == null)
			{
				// The feature is disabled before the error is reported through Throw.
				Enabled = false;
				Throw(TextResources.ErrMsg_FailedToLoadLookupTable, true);
			}

			OutputParameterSet ops;
			if (CacheResults)
			{
				var rc = GetResultsCache();
				// The key is built from all the settings. Reads and writes each take a lock on the
				// dictionary, but PerformLookup runs outside the lock, so two concurrent misses on
				// the same key both call Find and the later write is kept.
				var key = new ParameterSettingGroup(settings);
				bool found;
				lock (rc)
				{
					found = rc.TryGetValue(key, out ops);
				}
				if (!found)
				{
					ops = PerformLookup(settings);
					lock (rc)
					{
						// A null result (no match) is cached too, so a repeated miss fires NoMatch
						// again without calling Find.
						rc[key] = ops;
					}
				}
			}
			else
			{
				ops = PerformLookup(settings);
			}

			OutputResults(ops);
		}

		#region PerformLookup()

		private OutputParameterSet PerformLookup(ParameterSetting[] settings)
		{
			var ips = CreateParameterSet(settings);
			return m_lookupTable.Find(ips);
		}
		#endregion
		#region OutputResults()

		private void OutputResults(OutputParameterSet ops)
		{
			// Null from Find means no row matched; only NoMatch fires, and no output socket does.
			if (ops == null)
			{
				TriggerSocket(NoMatchSocket);
				return;
			}

			var helpers = GetOutputParameterSetHelpers(m_outputArgInfos);
			for (int i = 0; i < helpers.Length; ++i)
			{
				// Helper i pairs with output arg i. A helper fires its socket only if the result
				// holds a value of that name and type.
				helpers[i].GetAndTrigger(ops, m_outputArgInfos[i].Name, this);
			}
		}

		private ParameterSetHelper[] GetOutputParameterSetHelpers(ArgInfo[] ais)
		{
			if (m_opsHelpers == null)
			{
				lock (SyncLock)
				{
					if (m_opsHelpers == null)
					{
						// One helper per output parameter, made lazily under SyncLock from each
						// parameter's type.
						m_opsHelpers = (from ai in ais
										select ParameterSetHelper.Create(ai.Type)
							).ToArray();
					}
				}
			}

			return m_opsHelpers;
		}
		#endregion
		#region CreateParameterSet()

		private InputParameterSet CreateParameterSet(ParameterSetting[] settings)
		{
			var ips = new InputParameterSet();

			var ais = GetInputArgInfos();
			var helpers = GetInputParameterSetHelpers(ais);
			for (int i = 0; i < helpers.Length; ++i)
			{
				// Settings are matched to input args by position, and only values the client
				// actually set are added. Unset inputs are left out of the set and are not added
				// as defaults.
				if (settings[i].SetByClient)
				{
					helpers[i].Set(ips, ais[i].Name, settings[i].Value);
				}
			}

			return ips;
		}

		private ParameterSetHelper[] GetInputParameterSetHelpers(ArgInfo[] ais)
		{
			if (m_ipsHelpers == null)
			{
				lock (SyncLock)
				{
					if (m_ipsHelpers == null)
					{
						m_ipsHelpers = (from ai in ais
										select ParameterSetHelper.Create(ai.Type)
							).ToArray();
					}
				}
			}

			return m_ipsHelpers;
		}
		#endregion
		#region Helper types

		private abstract class ParameterSetHelper
		{
			public abstract void Set(InputParameterSet ips, string name, object value);
			public abstract void GetAndTrigger(OutputParameterSet ops, string name, Lookup lookup);

			/// <summary>
			/// Builds ParameterSetHelper&lt;type&gt; by reflection; a type that does not implement
			/// IComparable of itself breaks the generic constraint, and MakeGenericType throws
			/// ArgumentException.
			/// </summary>
			public static ParameterSetHelper Create(Type type)
			{
				var d = typeof(ParameterSetHelper<>).MakeGenericType(type);
				return (ParameterSetHelper)Activator.CreateInstance(d);
			}
		}

		private sealed class ParameterSetHelper<T> : ParameterSetHelper where T : IComparable<T>
		{
			private ISocket m_socket;

			public override void Set(InputParameterSet ips, string name, object value)
			{
				// Unboxing cast: a value of a different runtime type throws InvalidCastException.
				ips.Add<T>(name, (T)value);
			}

			public override void GetAndTrigger(OutputParameterSet ops, string name, Lookup lookup)
			{
				T t;
				if (ops.GetParameter<T>(name, out t))
				{
					var socket = GetSocket(name, lookup);
					lookup.TriggerSocket(socket, t);
				}
			}

			private ISocket GetSocket(string name, Lookup lookup)
			{
				if (m_socket == null)
				{
					// Cached on first call; each helper is used with a single output name, so the
					// cached socket stays correct.
					m_socket = lookup.GetSocketByName(name);
				}

				return m_socket;
			}
		}
		#endregion
	}
}
