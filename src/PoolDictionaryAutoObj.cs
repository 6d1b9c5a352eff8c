/*
 * Holds one key and value taken from a PoolDictionary, and releases that hold through Decommit
 * whenever it is reassigned, closed or finalized. A non-null Dictionary property means a hold is
 * currently taken. ForceSet, and Add with a null dictionary, store the pair without taking a hold.
 */
using UnityEngine;

public class PoolDictionaryAutoObj<TKey, TValue> {
	public PoolDictionary<TKey, TValue> Dictionary { get; protected set; }
	public TKey Key { get; protected set; }
	public TValue Value { get; protected set; }

	public PoolDictionaryAutoObj(TKey key, TValue value, int weight, PoolDictionary<TKey, TValue> dictionary)
	{
		Add(key, value, weight, dictionary);
	}
	public PoolDictionaryAutoObj(TKey key, PoolDictionary<TKey, TValue> dictionary)
	{
		Commit(key, dictionary);
	}
	public PoolDictionaryAutoObj(TKey key, TValue value)
	{
		ForceSet(key, value);
	}
	public PoolDictionaryAutoObj() { }


	public void Add(TKey key, TValue value, int weight, PoolDictionary<TKey, TValue> dictionary) {
		AutoDecommit();
		if (dictionary == null) {
			ForceSet(key, value);
			return;
		}
		Key = key;
		try
		{
			dictionary.Add(Key, value, weight);
			Value = value;
			Dictionary = dictionary;
		}
		catch (System.Exception e) {
			// On failure the earlier hold is already released and Dictionary stays null, but Key
			// keeps the new key.
			Value = default(TValue);
			throw e;
		}
	}
	public bool Commit(TKey key, PoolDictionary<TKey, TValue> dictionary)
	{
		AutoDecommit();
		Key = key;

		TValue value;
		if (dictionary.Commit(Key, out value)) {
			Value = value;
			Dictionary = dictionary;
			return true;
		}
		else
		{
			// A failed commit leaves Key set but clears Value and holds nothing.
			Value = default(TValue);
			Dictionary = null;
			return false;
		}
	}
	protected void AutoDecommit()
	{
		if(Dictionary != null) {
			Dictionary.Decommit(Key, false);
			Dictionary = null;
		}
	}
	~PoolDictionaryAutoObj()
	{
		AutoDecommit();
	}
	public void ForceSet(TKey key, TValue value)
	{
		AutoDecommit();
		Key = key;
		Value = value;
	}
	public void Close()
	{
		AutoDecommit();
		Key = default(TKey);
		Value = default(TValue);
	}
	public virtual bool ModifyWeight(int weight)
	{
		// Returns false when no hold exists, such as after ForceSet or Close.
		if (Dictionary == null) return false;
		return Dictionary.ModifyWeight(Key, weight);
	}
}
