/*
 * Exposes a function as up to 32 parallel channels, each an input plug paired with an output
 * socket; data arriving on a channel's plug goes through InvokeFunction and is sent on the same
 * channel's socket. Connectors live in fixed MaxChannels-sized arrays and are created on demand,
 * so lowering ChannelCount removes them from the group's API but keeps them in their slots for
 * reuse. Every change of ChannelCount raises a cancellable ApiChanging event first and ApiChanged
 * afterwards, and the arrays survive serialization by packing the active channels into one array.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.Serialization;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	[FeatureCategory(typeof(TextResources), "Category_Groups")]
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_MultiChannelGroup", DescriptionKey = "Description_MultiChannelGroup")]
	public class MultiChannelGroup<TIn, TOut> : FunctionFeatureGroup<TIn, TOut>
	{
		#region - Fields -

		public static readonly int MaxChannels = 32;

		/// <summary>
		/// Holds the first ChannelCount inputs followed by the same number of outputs, only while
		/// serializing and deserializing.
		/// </summary>
		private IConnector[] m_persistedChannelConnectors;

		private int m_channelCount;
		[NonSerialized]
		private IPlug[] m_channelInputs;
		[NonSerialized]
		private ISocket[] m_channelOutputs;

		private string m_inputPrefix = "I";
		private string m_outputPrefix = "O";

		#endregion

		#region - (De)serialization -

		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			var channelCount = ChannelCount;
			// With 3 channels the array has 6 slots: inputs in 0 to 2, then outputs in 3 to 5.
			// Connectors in slots beyond ChannelCount are not kept.
			m_persistedChannelConnectors = new IConnector[2 * channelCount];

			Array.Copy(m_channelInputs, m_persistedChannelConnectors, channelCount);
			Array.Copy(m_channelOutputs, 0, m_persistedChannelConnectors, channelCount, channelCount);
		}

		protected override void OnInstanceDeserialization(StreamingContext context)
		{
			base.OnInstanceDeserialization(context);

			var channelCount = ChannelCount;

			// Relies on InitialiseNonSerialisedState having already allocated both arrays.
			Array.Copy(m_persistedChannelConnectors, m_channelInputs, channelCount);
			Array.Copy(m_persistedChannelConnectors, channelCount, m_channelOutputs, 0, channelCount);

			m_persistedChannelConnectors = null;
		}

		protected override void InitialiseNonSerialisedState()
		{
			base.InitialiseNonSerialisedState();

			m_channelInputs = new IPlug[MaxChannels];
			m_channelOutputs = new ISocket[MaxChannels];
		}

		#endregion

		#region - Construction -

		public MultiChannelGroup()
		{
			// m_channelCount starts at 0, so this is an additive change that creates the first
			// input and output and raises the API events.
			ChannelCount = 1;
		}

		public MultiChannelGroup(string name)
			: base(name)
		{
			ChannelCount = 1;
		}

		#endregion

		#region - Public Methods & Properties -

		[LocalizedCategory(typeof(TextResources), "Category_Appearance"),
		LocalizedDescription(typeof(TextResources), "LD_MultiChannelGroup_InputPrefix")]
		public string InputPrefix
		{
			get
			{
				return m_inputPrefix;
			}
			set
			{
				value = value.Trim();
				if (m_inputPrefix != value)
				{
					// Every non-null slot is renamed, including those above ChannelCount. If any
					// connector does not keep its new name, all are set back to names built from
					// the old prefix and the prefix stays unchanged.
					if (RenameConnectors(value, m_channelInputs))
					{
						m_inputPrefix = value;
					}
					else
					{
						// We failed to rename the channels so restore the previous working channel names
						RenameConnectors(m_inputPrefix, m_channelInputs);
					}
				}
			}
		}

		private bool RenameConnectors(string prefix, IConnector[] connectors)
		{
			bool renamed = true;

			for (int index = 0; index < MaxChannels; index++)
			{
				var connector = connectors[index];
				if (connector != null)
				{
					var newName = GetConnectorName(prefix, index + 1);
					connector.UserName = newName;
					// Reading the name back detects a connector that rejected it.
					if (connector.UserName != newName)
					{
						renamed = false;
					}
				}
			}

			return renamed;
		}

		[LocalizedCategory(typeof(TextResources), "Category_Appearance"),
		LocalizedDescription(typeof(TextResources), "LD_MultiChannelGroup_OutputPrefix")]
		public string OutputPrefix
		{
			get
			{
				return m_outputPrefix;
			}
			set
			{
				value = value.Trim();
				if (m_outputPrefix != value)
				{
					if (RenameConnectors(value, m_channelOutputs))
					{
						m_outputPrefix = value;
					}
					else
					{
						// We failed to rename the channels so restore the previous working channel names
						RenameConnectors(m_outputPrefix, m_channelOutputs);
					}
				}
			}
		}

		[LocalizedCategory(typeof(TextResources), "Category_Appearance"),
		LocalizedDescription(typeof(TextResources), "LD_MultiChannelGroup_ChannelCount")]
		public int ChannelCount
		{
			get
			{
				return m_channelCount;
			}
			set
			{
				SetChannels(value);
			}
		}

		private void SetChannels(int channelCount)
		{
			if (channelCount < 1 || channelCount > MaxChannels)
			{
				throw new ArgumentOutOfRangeException("channelCount", string.Format("The number of channels must be between 1 and {0}.", MaxChannels));
			}

			int oldChannelCount = ChannelCount;
			if (channelCount != oldChannelCount)
			{
				// Going from 3 to 5 channels works on indices 3 to 4 (I4, I5, O4, O5) and adds
				// them; going from 5 to 2 works on indices 2 to 4 and removes them.
				bool additiveChange = (channelCount > oldChannelCount);
				bool applied = additiveChange ?
					ChangeChannels(oldChannelCount, channelCount - 1, true, p => AddPlug(p), s => AddSocket(s)) :
					ChangeChannels(channelCount, oldChannelCount - 1, false, p => Remove(p), s => Remove(s));
				if (applied)
				{
					// If the ApiChanging event was cancelled the count stays as it was; any
					// connectors created for the attempt stay in their slots.
					m_channelCount = channelCount;
				}
			}
		}

		private bool ChangeChannels(int from, int to, bool additiveChange, System.Action<IPlug> plugAction, System.Action<ISocket> socketAction)
		{
			var inputPlugsInRange = GetInputPlugsInRange(from, to);
			var outputSocketsInRange = GetOutputSocketsInRange(from, to);

			// RaiseApiChangingEvent returns the Cancel flag, so the change goes ahead only when no
			// handler cancelled it.
			bool applyChange = !RaiseApiChangingEvent(outputSocketsInRange, inputPlugsInRange, additiveChange);
			if (applyChange)
			{
				foreach (var plug in inputPlugsInRange)
				{
					plugAction(plug);
				}
				foreach (var socket in outputSocketsInRange)
				{
					socketAction(socket);
				}
				RaiseApiChangedEvent(outputSocketsInRange, inputPlugsInRange, additiveChange);
			}
			return applyChange;
		}

		private IPlug[] GetInputPlugsInRange(int from, int to)
		{
			PopulateChannelInputArrayElementsIfNecessary(from, to);

			// Returns slots from and to inclusive, e.g. 3 to 4 gives two plugs.
			return m_channelInputs.Skip(from).Take(to - from + 1).ToArray();
		}

		private void PopulateChannelInputArrayElementsIfNecessary(int from, int to)
		{
			var inputPrefix = InputPrefix;
			for (var index = from; index <= to; index++)
			{
				if (m_channelInputs[index] == null)
				{
					var name = GetConnectorName(inputPrefix, index + 1);
					// The array index is bound to the plug so InputSignalled can answer on the
					// output socket at the same index.
					m_channelInputs[index] = GetNewPlug(name, index);
				}
			}
		}

		private ISocket[] GetOutputSocketsInRange(int from, int to)
		{
			PopulateChannelOutputArrayElementsIfNecessary(from, to);

			return m_channelOutputs.Skip(from).Take(to - from + 1).ToArray();
		}

		private void PopulateChannelOutputArrayElementsIfNecessary(int from, int to)
		{
			var outputPrefix = OutputPrefix;
			for (var index = from; index <= to; index++)
			{
				if (m_channelOutputs[index] == null)
				{
					var name = GetConnectorName(outputPrefix, index + 1);
					m_channelOutputs[index] = GetNewSocket(name);
				}
			}
		}

		protected virtual string GetConnectorName(string prefix, int index)
		{
			// Numbers are one-based, so slot 0 with prefix "I" is named I1.
			return string.Format("{0}{1}", prefix, index);
		}

		protected virtual IPlug GetNewPlug(string name, int index)
		{
			return CreatePlug<TIn>(name, InputSignalled, index);
		}

		protected virtual ISocket GetNewSocket(string name)
		{
			return CreateSocket<TOut>(name);
		}

		private bool RaiseApiChangingEvent(ISocket[] changedSockets, IPlug[] changedPlugs, bool additiveChange)
		{
			var args = new ApiChangingEventArgs(changedSockets, changedPlugs, additiveChange);
			OnApiChanging(args);
			return args.Cancel;
		}

		private void RaiseApiChangedEvent(ISocket[] changedSockets, IPlug[] changedPlugs, bool additiveChange)
		{
			var args = new ApiChangedEventArgs(changedSockets, changedPlugs, additiveChange);
			OnApiChanged(args);
		}

		protected virtual void InputSignalled(TIn data, int index)
		{
			var result = InvokeFunction(data);

			TriggerSocket(m_channelOutputs[index], result);
		}

		public override IConnector GetUnderlyingConnector(IConnector proxy)
		{
			// Any channel connector maps to the group's single Input or Output, so connections
			// made to channels resolve to the one underlying function connector.
			if (m_channelInputs.Cast<IConnector>().Contains(proxy))
			{
				return Input;
			}
			if (m_channelOutputs.Cast<IConnector>().Contains(proxy))
			{
				return Output;
			}

			return base.GetUnderlyingConnector(proxy);
		}

		#endregion
	}
}
