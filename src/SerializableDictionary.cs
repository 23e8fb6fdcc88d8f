using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A Dictionary that JsonUtility can store: before serializing, its pairs are copied into the two
/// serialized lists "keys" and "values", and after deserializing they are read back from them.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	private List<TKey> keys = new List<TKey>();

	[SerializeField]
	private List<TValue> values = new List<TValue>();

	public SerializableDictionary() : base()
	{
	}

	public void OnBeforeSerialize()
	{
		keys.Clear();
		values.Clear();
		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			keys.Add(pair.Key);
			values.Add(pair.Value);
		}
	}

	/// <summary>
	/// A repeated key keeps its last value.
	/// </summary>
	public void OnAfterDeserialize()
	{
		this.Clear();
		for (int i = 0; i < keys.Count; i++)
		{
			this[keys[i]] = values[i];
		}
	}
}
