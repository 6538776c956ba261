/*
 * Holds a snapshot of one item's children as WiaItem wrappers. Update fills it, and Find searches
 * it by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.WIA
{
	public class WiaItemList : ICollection
	{
		private IWiaItem parent;
		private List<WiaItem> items;

		public WiaItemList(IWiaItem parent)
		{
			this.parent = parent;
			items = new List<WiaItem>();
			this.Update();
		}

		/// <summary>
		/// Re-enumerates the children. The list is cleared only after enumeration succeeds. A
		/// wrapper whose name already existed is reused, so it keeps its earlier COM item and its
		/// cached Children. Exceptions are swallowed and may leave a partial list.
		/// </summary>
		public void Update()
		{
			if (parent != null)
			{
				try
				{
					IEnumWiaItem eunItem;
					int hr = parent.GetEnumChildItems(out eunItem);

					if (hr == WIAErrors.S_OK)
					{
						var oldItems = new Dictionary<string, WiaItem>();
						foreach (WiaItem item in items)
						{
							// Of two items with one name, the later wrapper is kept for reuse.
							oldItems[item.ItemName] = item;
						}

						items.Clear();

						for (int i = 0; i < eunItem.GetCount(); ++i)
						{
							IWiaItem child;
							int notUsed2 = 1;
							eunItem.Next(notUsed2, out child, out notUsed2);
							string itemName;
							string extension;
							WiaItem.GetItemName(child, out itemName, out extension);

							WiaItem wiaItem;
							if (!oldItems.TryGetValue(itemName, out wiaItem))
							{
								wiaItem = new WiaItem(child, itemName, extension);
							}

							items.Add(wiaItem);
						}
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Depth-first, case-insensitive search over the cached lists. It never calls Update, but
		/// the recursion builds each visited child's list on first use.
		/// </summary>
		public WiaItem Find(string itemName, bool recursive)
		{
			foreach (WiaItem item in items)
			{
				if (string.Compare(item.ItemName, itemName, true) == 0)
				{
					return item;
				}
				if (recursive)
				{
					var sub = item.Children.Find(itemName, recursive);
					if (sub != null)
					{
						return sub;
					}
				}
			}

			return null;
		}

		public WiaItem this[int index]
		{
			get
			{
				return items[index];
			}
		}

		#region ICollection Members

		/// <summary>
		/// The ICollection members forward to the inner list.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return ((ICollection)items).IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return ((ICollection)items).SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion
	}
}
