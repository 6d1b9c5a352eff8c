/*
 * Holds string key/value pairs in memory and stores them through LocalStorage as a binary blob: a
 * 32-bit pair count followed by each key and value in BinaryWriter string format. Load returns an
 * empty config when the file is missing or unreadable, and discards partly read pairs when parsing
 * fails.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class LocalConfig : IDisposable
{
	private LocalConfig() {}

	protected Dictionary<string, string> Datas = new Dictionary<string, string>(16);
	
	public static LocalConfig LoadEmpty()
	{
		return new LocalConfig();
	}
	public static LocalConfig Load(string path)
	{
		LocalStorage storage = LocalStorage.Load(path);
		LocalConfig config = new LocalConfig();
		if (storage != null)
		{
			try
			{
				int iCount = storage.Reader.ReadInt32();
				for (int i = 0; i < iCount; ++i)
				{
					string key = storage.Reader.ReadString();
					string value = storage.Reader.ReadString();
					// SetData uses Dictionary.Add, so a duplicate key in the file throws and the
					// catch below leaves the whole config empty.
					config.SetData(key, value);
				}
			}
			catch (Exception)
			{
				config.Clear();
			}
		}
		return config;
	}
	public static void Save(string path, LocalConfig config)
	{
		// Initial capacity guess of 4 bytes for the count plus 128 per pair, e.g. 3 pairs give
		// 388; the MemoryStream grows beyond this when needed.
		int byteSize = 4 + (config.Datas.Count * (2 * 64));
		MemoryStream memory = new MemoryStream(byteSize);
		BinaryWriter writer = new BinaryWriter(memory);
		writer.Write(config.Datas.Count);
		foreach (KeyValuePair<string, string> pair in config.Datas)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
		LocalStorage.Save(path, memory);
		writer.Close();
		memory.Close();
	}
	public static bool Delete(string path)
	{
		return LocalStorage.Delete(path);
	}
	public void Clear()
	{
		this.Datas.Clear();
	}
	public void SetData(string key, string value)
	{
		// Throws ArgumentException when the key is already present, and ArgumentNullException for
		// a null key.
		this.Datas.Add(key, value);
	}
	/// <summary>
	/// 値を取得
	/// </summary>
	/// <param name="key"></param>
	/// <returns>
	/// キーが無ければnull 
	/// </returns>
	public string GetData(string key)
	{
		string v;
		if (this.Datas.TryGetValue(key, out v))
		{
			return v;
		}
		return null;
	}
	/// <summary>
	/// 値を取得
	/// 失敗時指定した値を返す
	/// </summary>
	/// <param name="key"></param>
	/// <param name="defaultValue"></param>
	/// <returns>
	/// キーが無ければdefaultValue
	/// </returns>
	public string GetDataSafe(string key, string defaultValue)
	{
		string v = this.GetData(key);
		return (v != null) ? v : defaultValue;
	}

	bool IsDispose = false;
	~LocalConfig()
	{
		// When Dispose was never called, the finalizer clears the dictionary; IsDispose turns any
		// second Dispose into a no-op.
		if (!this.IsDispose) this.Dispose();
	}
	public void Dispose()
	{
		if (this.IsDispose) return;
		this.IsDispose = true;

        this.Clear();
        GC.SuppressFinalize(this);
	}
}
