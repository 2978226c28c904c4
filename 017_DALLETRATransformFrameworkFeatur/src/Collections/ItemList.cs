/*
 * Keeps a per-instance list of T that the "Add", "Remove" and "Clear" plugs change. "GetItems"
 * sends a T[] snapshot of that list out of "Items". The list is created lazily, with
 * double-checked locking on SyncLock. It is NonSerialized, so a deserialized instance starts with
 * an empty list. Each operation takes the list from GetList and then locks that list object
 * itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
    /// <summary>
    /// Just manages a generic list. Can have data Add or Removed. GetItems returns an array of the
    /// current list.
    /// </summary>
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey="Template_ItemList", DescriptionKey="Description_ItemList")]
	[FeatureCategory(typeof(TextResources), "Category_Collections")]
	[GenericParameter("T", typeof(TextResources), "GPD_ItemList_T")]
	[FeatureConnectorDescription("Add", typeof(TextResources), "FCD_ItemList_Add")]
	[FeatureConnectorDescription("Remove", typeof(TextResources), "FCD_ItemList_Remove")]
	[FeatureConnectorDescription("GetItems", typeof(TextResources), "FCD_ItemList_GetItems")]
	[FeatureConnectorDescription("Clear", typeof(TextResources), "FCD_ItemList_Clear")]
	[FeatureConnectorDescription("Items", typeof(TextResources), "FCD_ItemList_Items")]
	[Serializable]
	public class ItemList<T> : ConnectorHost
	{
		[NonSerialized]
		private ISocket m_itemsSocket;
		/// <summary>
		/// Volatile, so a thread that sees a non-null reference outside the lock in GetList sees a
		/// fully assigned list.
		/// </summary>
		[NonSerialized]
		private volatile List<T> m_list;

		public ItemList()
		{
		}

		public ItemList(string name)
			:
			base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			this.AddPlug<T>("Add", Add);
			this.AddPlug<T>("Remove", Remove);
			this.AddPlug("GetItems", GetItems);
			this.AddPlug("Clear", Clear);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<T[]>("Items");
		}

		protected ISocket ItemsSocket
		{
			get { return m_itemsSocket ?? (m_itemsSocket = GetSocketByName("Items")); }
		}

		protected virtual List<T> GetList()
		{
			if (m_list == null)
			{
				lock (SyncLock)
				{
					// Checked again inside the lock, so two threads that both saw null create only
					// one list.
					if (m_list == null)
					{
						m_list = new List<T>();
					}
				}
			}

			return m_list;
		}

		/// <summary>
		/// Replaces the list under SyncLock. A call that already fetched the previous list from
		/// GetList keeps locking and changing that previous list.
		/// </summary>
		protected void SetList(List<T> list)
		{
			lock (SyncLock)
			{
				m_list = list;
			}
		}

		protected virtual void Add(T data)
		{
			List<T> list = GetList();
			lock (list)
			{
				list.Add(data);
			}
		}

		protected virtual void Remove(T data)
		{
			List<T> list = GetList();
			lock (list)
			{
				// List.Remove drops only the first equal item and ignores a missing one, so Add a,
				// Add b, Add a, Remove a leaves [b, a].
				list.Remove(data);
			}
		}

		protected virtual void GetItems()
		{
			T[] items;
			List<T> list = GetList();
			lock (list)
			{
				// The copy is made under the lock, so the array never reflects a half-finished Add
				// or Remove.
				items = list.ToArray();
			}

			// The socket is triggered after the lock is released, so downstream handlers run
			// without holding the list lock.
			TriggerSocket<T[]>(ItemsSocket, items);
		}

		protected virtual void Clear()
		{
			List<T> list = GetList();
			lock (list)
			{
				list.Clear();
			}
		}
	}
}
