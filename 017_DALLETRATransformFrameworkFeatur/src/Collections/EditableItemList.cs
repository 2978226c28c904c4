using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// Represents a collection of items whose <c>ItemType</c> can be changed.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_EditableItemList", DescriptionKey = "Description_EditableItemList", ResourceType = typeof(TextResources))]
	[GenericParameter("T", typeof(TextResources), "GPD_EditableItemList_T", MustBeSerializable = true)]
	[Serializable]
	public class EditableItemList<T> : ItemList<T>
	{
		#region EditableItemList() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public EditableItemList() { }

		#endregion

		#region EditableItemList() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public EditableItemList(string name) : base(name) { }

		#endregion

		#region GetList()

		/// <summary>
		/// Gets a <c>List&lt;T&gt;</c> to use as the underlying list.
		/// </summary>
		/// <returns>
		/// A <c>List&lt;T&gt;</c> to use as the underlying list.
		/// </returns>
		protected override List<T> GetList()
		{
			// Double-checked creation: the unlocked test skips the lock once the list exists, and
			// the second test under the lock stops two threads from each creating a list. The
			// field is volatile so a thread sees the completed list once it is published.
			if (m_list == null)
				lock (SyncLock)
					if (m_list == null)
						m_list = new List<T>();
			return m_list;
		}

		#endregion

		#region Items

		/// <summary>
		/// Gets or sets the items in the <c>ItemList&lt;T&gt;</c>
		/// at design time.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_EditableItemList_Items")]
		[MergableProperty(false)]
		public ItemCollection Items
		{
			get
			{
				// The wrapper is created lazily because the field is not serialized, so it is null
				// after deserialization.
				if (m_itemCollection == null)
					m_itemCollection = new ItemCollection(typeof(T));
				List<T> list = GetList();
				// Each read snapshots the list's contents into the wrapper under the list's lock,
				// so edits made through the returned array do not reach the list until the
				// collection is assigned back.
				lock (list)
					m_itemCollection.Items = list.Cast<object>().ToArray();
				return m_itemCollection;
			}
			set
			{
				// The type check runs before anything is cleared, so a collection of the wrong
				// type is rejected and the list keeps its old contents.
				ItemCollection.CheckType<T>(value);
				m_itemCollection = value;
				Clear();
				// Assigning null leaves the list empty.
				if (value != null)
				{
					IEnumerable<T> items = value.Items.Cast<T>();
					List<T> list = GetList();
					lock (list)
						list.AddRange(items);
				}
			}
		}

		#endregion

		#region Data members

		private volatile List<T> m_list;
		[NonSerialized]
		private ItemCollection m_itemCollection;

		#endregion
	}
}
