/*
 * A Dictionary that Unity can serialize: before serialization its entries are copied into two
 * parallel arrays, and after deserialization the arrays are read back into the dictionary and
 * dropped. Subclasses decide how a value sits in its array slot, either directly or wrapped in a
 * Storage object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;


public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	/// <summary>
	/// Index i of m_keys pairs with index i of m_values; OnBeforeSerialize fills them and
	/// OnAfterDeserialize sets them back to null.
	/// </summary>
	[SerializeField] private TKey[] m_keys;
	[SerializeField] private TValueStorage[] m_values;

    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);
	protected abstract TValue GetValue(TValueStorage[] storage, int i);

	public SerializableDictionaryBase() : base() { }
	public SerializableDictionaryBase(int capacity) : base(capacity) { }
	public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict.Count)
    {
        foreach (var entry in dict)
        {
            this[entry.Key] = entry.Value;
        }
    }

	/// <summary>
	/// Lets the binary serialization path of the Dictionary base restore its entries.
	/// </summary>
	protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Replaces all current entries; the source keys are already unique, so no copied entry
    /// overwrites another.
    /// </summary>
    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        Clear();
        foreach (var entry in dict)
        {
            this[entry.Key] = entry.Value;
        }
    }

	public void OnAfterDeserialize()
	{
		// If either array is missing or their lengths differ, the dictionary keeps its current
		// entries untouched.
		if(m_keys != null && m_values != null && m_keys.Length == m_values.Length)
		{
			Clear();
			var n = m_keys.Length;
			for(int i = 0; i < n; ++i)
			{
				// Indexer assignment means a key repeated in the array keeps its last value
				// instead of throwing, as Add would.
				this[m_keys[i]] = GetValue(m_values, i);
			}

			m_keys = null;
			m_values = null;
		}
	}

	public void OnBeforeSerialize()
	{
		// An empty dictionary gives two empty arrays, which a later OnAfterDeserialize turns back
		// into an empty dictionary.
		int n = Count;
		m_keys = new TKey[n];
		m_values = new TValueStorage[n];

		int i = 0;
		foreach(var kvp in this)
		{
			m_keys[i] = kvp.Key;
            SetValue(m_values, i, kvp.Value);
			++i;
		}
	}
}

public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
	public SerializableDictionary() : base() { }
	public SerializableDictionary(int capacity) : base(capacity) { }
	public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }

	protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    protected override TValue GetValue(TValue[] storage, int i) { return storage[i]; }
    protected override void SetValue(TValue[] storage, int i, TValue value) { storage[i] = value; }
}

public class SerializableDictionary<TKey, TValue, TValueStorage> : SerializableDictionaryBase<TKey, TValue, TValueStorage> where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
	public SerializableDictionary() : base() { }
	public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }

	protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

	protected override TValue GetValue(TValueStorage[] storage, int i) { return storage[i].data; }
	/// <summary>
	/// A fresh Storage is created for each slot, since the array made in OnBeforeSerialize starts
	/// with null elements.
	/// </summary>
	protected override void SetValue(TValueStorage[] storage, int i, TValue value) { storage[i] = new TValueStorage(); storage[i].data = value; }
}

public static class SerializableDictionary
{
	/// <summary>
	/// Holds one value for the three-argument SerializableDictionary.
	/// </summary>
	public class Storage<T>
	{
		public T data;
	}
}
