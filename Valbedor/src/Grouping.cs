/*
 * Observable collections that carry a key, or a key and a subkey, alongside their items. Each
 * constructor loads the initial items with a single AddRange call.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using MvvmHelpers;

namespace Valbedor
{
	public class Grouping<TKey, TItem> : ObservableRangeCollection<TItem>
	{
		public TKey Key { get; }

		/// <summary>
		/// Exposes the underlying list publicly. Changes made directly through it raise no
		/// collection-change notifications.
		/// </summary>
		public new IList<TItem> Items => base.Items;

		public Grouping(TKey key, IEnumerable<TItem> items)
		{
			Key = key;
			AddRange(items, NotifyCollectionChangedAction.Add);
		}
	}

	public class Grouping<TKey, TSubKey, TItem> : ObservableRangeCollection<TItem>
	{
		public TKey Key { get; }
		public TSubKey SubKey { get; }

		public new IList<TItem> Items => base.Items;

		public Grouping(TKey key, TSubKey subkey, IEnumerable<TItem> items)
		{
			Key = key;
			SubKey = subkey;
			AddRange(items, NotifyCollectionChangedAction.Add);
		}
	}
}
