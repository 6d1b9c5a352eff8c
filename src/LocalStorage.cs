/*
 * Wraps file access for small binary blobs. Load reads a whole file into memory and exposes it
 * through Reader. It returns null when the file is missing or a read fails, logging any exception.
 * Save writes a ".back" sibling first and then replaces the target by delete and move. Save and
 * Delete log failures and report them as false instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;

public class LocalStorage : IDisposable
{
	private LocalStorage() {}

	public string Path { get; protected set; }
	public MemoryStream Stream { get; protected set; }
	public BinaryReader Reader { get; protected set; }
	
	public static LocalStorage Load(string path)
	{
		if (File.Exists(path))
		{
			try
			{
				FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
				// The whole file is buffered, so the file handle is released before the caller
				// parses anything.
				byte[] buffer = new byte[stream.Length];
				stream.Read(buffer, 0, (int)stream.Length);
				stream.Close();
				
				LocalStorage storage = new LocalStorage();
				storage.Path = path;
				storage.Stream = new MemoryStream(buffer);
				storage.Reader = new BinaryReader(storage.Stream);
				return storage;
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
		return null;
	}
	public static bool Save(string path, MemoryStream memStream)
	{
		try
		{
            // Writing to a sibling first means a failure while writing leaves the existing file at
            // path untouched.
            string backupPath = path + ".back";
            if (File.Exists(backupPath))
            {
                File.Delete(backupPath);
            }
            // OpenOrCreate is enough here because any old backup was deleted above, so no stale
            // trailing bytes remain.
            FileStream stream = new FileStream(backupPath, FileMode.OpenOrCreate, FileAccess.Write);
            byte[] buffer = memStream.ToArray();
            stream.Write(buffer, 0, buffer.Length);
            stream.Close();

			if (File.Exists(path))
			{
				File.Delete(path);
			}
            File.Move(backupPath, path);
			
			return true;
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
		return false;
	}
	public static bool Delete(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
				return true;
			}
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
		// False covers both a file that did not exist and a deletion that failed.
		return false;
	}

	bool IsDispose = false;
	~LocalStorage()
	{
		if (!this.IsDispose) this.Dispose();
	}
	public void Dispose()
	{
		if (this.IsDispose) return;
		this.IsDispose = true;

        this.Close();
        GC.SuppressFinalize(this);
	}

	protected void Close()
	{
		if (this.Reader != null)
		{
			this.Reader.Close();
			this.Reader = null;
		}
		if (this.Stream != null)
		{
			this.Stream.Close();
			this.Stream = null;
		}
	}
}
