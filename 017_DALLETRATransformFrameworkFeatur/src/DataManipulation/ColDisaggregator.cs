/*
 * Splits an incoming sequence across output columns in round-robin order: the first item goes to
 * column one, the second to column two, and so on, wrapping back to column one. Each item is
 * converted to its column's element type, and each column is then emitted as an array. The
 * Collection property lists the element types; ConfigureSockets turns each non-null type into an
 * IEnumerable output socket named C1, C2 and so on. Columns bound to the current socket handlers
 * are built on the first call and cached until Collection is set again or a conversion fails. With
 * Strict on, the item count must divide evenly by the column count; with Strict off, shorter
 * columns are padded with default values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_ColDisaggregator",
		DescriptionKey = "Description_ColDisaggregator")]
	[FeatureCategory(typeof(Resources.TextResources), "Category_DataManipulation")]
	[GenericParameter("T", typeof(Resources.TextResources), "GPD_ColDisaggregator_T")]
	[FeatureConnectorDescription("In", typeof(Resources.TextResources), "FCD_ColDisaggregator_In")]
	public class ColDisaggregator<T> : DynamicConnectorHost
	{
		/// <summary>
		/// Volatile so the unlocked first check in GetColumns sees a fully built array.
		/// </summary>
		[NonSerialized]
		private volatile OutputColumn[] m_columns;

		/// <summary>
		/// Strict is on by default, so uneven input is refused unless it is turned off.
		/// </summary>
		private bool m_strict = true;

		private TypeCollection m_collection;

		public ColDisaggregator()
		{
		}

		public ColDisaggregator(string name)
			: base(name)
		{
		}

		protected override void Instantiate()
		{
			base.Instantiate();
			m_collection = CreateDefaultTypeCollection();
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			this.AddPlug<IEnumerable<T>>("In", this.Set);
		}

		protected virtual void Set(IEnumerable<T> items)
		{
			if (items == null)
				this.Throw(Resources.TextResources.ErrMsg_NullEnumerableSequence, true);

			var handlers = this.CurrentSocketHandlers;
			var count = handlers.Length;

			if (count == 0)
				this.Throw(Resources.TextResources.ErrMsg_NoOutputsConfigured, true);

			// Count enumerates the sequence once here and the foreach below enumerates it again,
			// so a lazy source is evaluated twice.
			var sourceItemCount = items.Count();
			// For example, seven items over three columns gives 7 % 3 = 1, so surplus is true and,
			// in strict mode, the input is refused.
			var surplus = (sourceItemCount % count) > 0;

			if (this.Strict)
			{
				if (surplus)
				{
					this.Throw(Resources.TextResources.ErrMsg_DisaggregatorItemCountMismatchWithStrict, true);
				}
			}

			// The cached columns may have been built from an earlier call's handlers; this call's
			// handlers are used only when nothing is cached.
			var columns = this.GetColumns(handlers);

			if (columns.Any(c => !c.CanConvert))
			{
				this.Throw(Resources.TextResources.ErrMsg_CannotConvertAll, true);
			}

			// Start out by assuming we're at column zero.
			var columnIndex = 0;

			// Loop through items and convert each one into its intended output.
			bool failed = false;

			foreach (var value in items)
			{
				// Convert the value and add it to its intended column's output.
				if (!columns[columnIndex++].ConvertAndAdd(value))
				{
					failed = true;
					break;
				}

				// If we've hit the last column, loop back around to zero.
				if (columnIndex == count)
				{
					columnIndex = 0;
				}
			}

			// When a conversion fails, the loop stops with earlier values already added to their
			// columns; the cached columns are dropped so the next call starts with empty ones.
			if (failed)
			{
				m_columns = null;
				this.Throw(Resources.TextResources.ErrMsg_CannotConvertAll, true);
				return;
			}

			if (surplus)
			{
				// For seven items over three columns: 7 / 3 + 1 = 3, so column 0 already has three
				// items and columns 1 and 2 get one default value each to reach three.
				var maxOutputLength = (sourceItemCount / count) + 1;

				foreach (var column in columns)
				{
					column.Pad(maxOutputLength);
				}
			}

			// Columns are emitted in array order, and each one clears its list afterwards so the
			// cached column starts empty on the next call.
			foreach (var column in columns)
			{
				column.Output();
			}
		}

		/// <summary>
		/// The columns are built from whichever handlers come with the first call and reused until
		/// the Collection setter or a failed conversion clears them.
		/// </summary>
		private OutputColumn[] GetColumns(SocketHandler[] handlers)
		{
			// Double-checked locking: the outer check avoids taking the lock once columns exist,
			// and the inner check stops two threads from both building them.
			if (m_columns == null)
			{
				lock (this.SyncLock)
				{
					if (m_columns == null)
					{
						var count = handlers.Length;
						var columns = new OutputColumn[count];

						for (var i = 0; i < count; i++)
						{
							columns[i] = OutputColumn.Create(handlers[i]);
						}
						m_columns = columns;
					}
				}
			}

			return m_columns;
		}

		[LocalizedCategory(typeof(Resources.TextResources), "Category_Behaviour")]
		[DefaultValue(true)]
		[LocalizedDescription(typeof(Resources.TextResources), "LD_ColDisaggregator_Strict")]
		public bool Strict
		{
			get { return m_strict; }
			set { m_strict = value; }
		}

		[LocalizedCategory(typeof(Resources.TextResources), "Category_Operation")]
		[LocalizedDescription(typeof(Resources.TextResources), "LD_ColDisaggregator_Collection")]
		public TypeCollection Collection
		{
			// Callers get the result of Clone, not the stored instance; only assignment through
			// the setter rebuilds the sockets and clears the cached columns.
			get { return m_collection.Clone(); }
			set
			{
				// Assigning null restores the default collection instead of storing null.
				m_collection = value ?? CreateDefaultTypeCollection();
				// The cached columns are cleared before the sockets change, so the next Set builds
				// new columns for the new handlers.
				m_columns = null;
				ConfigureSockets(m_collection);
			}
		}

		private TypeCollection CreateDefaultTypeCollection()
		{
			return new TypeCollection(32, typeof(T));
		}

		private void ConfigureSockets(TypeCollection collection)
		{
			// Null entries are dropped before numbering, so types [int, null, string] give C1 as
			// IEnumerable<int> and C2 as IEnumerable<string>.
			var types = collection.Types.Where(t => t != null).ToArray();

			if (types == null)
			{
				base.ChangeConnectorProfile(null, null);
				return;
			}

			var infos = new ConnectorInfo[types.Length];
			var ctype = typeof(IEnumerable<>);

			for (var i = 0; i < types.Length; i++)
			{
				var name = String.Format("C{0}", i + 1);
				var typeArgs = new Type[] { types[i] };
				var dtype = ctype.MakeGenericType(typeArgs);
				infos[i] = new ConnectorInfo(name, dtype);
			}

			this.ChangeConnectorProfile(null, infos);
			// Each socket is moved to its index so the sockets sit in C1, C2, ... order.
			this.EnsureSocketOrder(infos);
		}

		private void EnsureSocketOrder(ConnectorInfo[] infos)
		{
			for (var i = 0; i < infos.Length; i++)
			{
				var socket = this.GetSocketByName(infos[i].Name);
				this.Move(socket, i);
			}
		}

		protected override void ReceiveSignalInput(int index)
		{
			// Input arrives only through the typed In plug; the dynamic input hooks refuse all
			// calls.
			throw new NotSupportedException();
		}

		protected override void ReceiveDataInput<TData>(TData data, int index)
		{
			throw new NotSupportedException();
		}

		#region Column Types

		/// <summary>
		/// A non-generic base lets one array hold columns with different element types.
		/// </summary>
		private abstract class OutputColumn
		{
			/// <summary>
			/// Reads the element type from the socket's IEnumerable&lt;X&gt; data type and builds
			/// the nested generic column by reflection; the nested type has two type parameters,
			/// the outer T and TOut, so both are supplied.
			/// </summary>
			public static OutputColumn Create(SocketHandler handler)
			{
				var enumType = handler.Socket.DataType;
				var dataType = enumType.GetGenericArguments().First();

				var typeDef = typeof(ColDisaggregator<>.OutputColumn<>);
				var typeArgs = new Type[] { typeof(T), dataType };
				var concreteType = typeDef.MakeGenericType(typeArgs);
				return (OutputColumn)Activator.CreateInstance(concreteType, handler);
			}

			public abstract bool CanConvert { get; }
			public abstract bool ConvertAndAdd(T data);
			public abstract void Pad(int max);
			public abstract void Output();
		}

		private sealed class OutputColumn<TOut> : OutputColumn
		{
			private SocketHandler m_handler;
			private DynamicTypeConverter<T, TOut> m_converter;
			private List<TOut> m_list = new List<TOut>();

			public OutputColumn(SocketHandler handler)
			{
				m_handler = handler;
				// The factory may return null; CanConvert then reports false, and Set throws
				// before any item is converted.
				m_converter = ConverterFactory.GetConverter<T, TOut>();
			}

			public override bool CanConvert
			{
				get { return m_converter != null; }
			}

			public override bool ConvertAndAdd(T data)
			{
				if (!this.CanConvert)
					return false;

				bool failed;
				// On failure the converted value is dropped and Set stops the whole pass.
				var converted = m_converter.TryConvert(data, out failed);

				if (failed)
					return false;

				m_list.Add(converted);
				return true;
			}

			public override void Pad(int max)
			{
				// A new array's elements start as default(TOut), so the padding is zeros or nulls;
				// a column already at or past max is left unchanged.
				var toAdd = max - m_list.Count;

				if (toAdd > 0)
				{
					var temp = new TOut[toAdd];
					m_list.AddRange(temp);
				}
			}

			public override void Output()
			{
				// The handler receives its own array snapshot, and the list is cleared for the
				// next call.
				m_handler.TriggerSocket(m_list.ToArray());
				m_list.Clear();
			}
		}

		#endregion
	}
}
