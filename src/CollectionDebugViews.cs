/*
 * Debugger display proxies for a dictionary and for its key and value collections. Each one wraps
 * the collection passed to its constructor, rejecting null, and exposes an Items array for the
 * debugger. Every read of Items copies the current contents into a new array sized from Count, so
 * the debugger shows a snapshot taken at the moment of inspection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class IDictionaryDebugView<K, V>
{
	private readonly IDictionary<K, V> _dict;

	public IDictionaryDebugView(IDictionary<K, V> dictionary)
	{
		if (dictionary == null)
			throw new ArgumentNullException("dictionary");
		_dict = dictionary;
	}

	/// <summary>
	/// RootHidden lists the array's elements directly under the inspected object rather than under
	/// an Items node.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
	public KeyValuePair<K, V>[] Items
	{
		get
		{
			KeyValuePair<K, V>[] items = new KeyValuePair<K, V>[_dict.Count];
			_dict.CopyTo(items, 0);
			return items;
		}
	}
}

internal sealed class DictionaryKeyCollectionDebugView<TKey, TValue>
{
	private readonly ICollection<TKey> _collection;

	public DictionaryKeyCollectionDebugView(ICollection<TKey> collection)
	{
		if (collection == null)
			throw new ArgumentNullException("collection");
		_collection = collection;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
	public TKey[] Items
	{
		get
		{
			TKey[] items = new TKey[_collection.Count];
			_collection.CopyTo(items, 0);
			return items;
		}
	}
}

internal sealed class DictionaryValueCollectionDebugView<TKey, TValue>
{
	private readonly ICollection<TValue> _collection;

	public DictionaryValueCollectionDebugView(ICollection<TValue> collection)
	{
		if (collection == null)
			throw new ArgumentNullException("collection");
		_collection = collection;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
	public TValue[] Items
	{
		get
		{
			TValue[] items = new TValue[_collection.Count];
			_collection.CopyTo(items, 0);
			return items;
		}
	}
}
