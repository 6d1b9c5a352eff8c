/*
 * Reads CSV rows from a byte array through a StreamReader over a MemoryStream, skipping the first
 * line when opened. ReadLine splits each line on commas outside double quotes and strips one
 * surrounding quote pair per field. It returns null once the data ends or while no reader is open.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text.RegularExpressions;

public class CSVParser : IDisposable
{
	protected StreamReader Reader;
	/// <summary>
	/// Splits at a comma only when an even number of quotes follows it, so a,"b,c",d yields a, b,c
	/// and d.
	/// </summary>
	protected Regex Regex = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
	bool isDispose = false;

	public CSVParser(byte[] csvBytes)
	{
		this.Open(csvBytes);
	}

	/// <summary>
	/// CSVファイルを指定し、
	/// バイト配列に展開しCSV処理を行うように設定する.
	/// </summary>
	public void Open(byte[] csvBytes)
	{
		this.Close();
        if (null != csvBytes)
		{
			this.Reader = new StreamReader(new MemoryStream(csvBytes));
	        this.Reader.ReadLine();
		}
	}
	
	/// <summary>
	/// Open状態を閉じる処理をする.
	/// デストラクタにも入ってるので、呼び忘れても安心.
	/// </summary>
	public void Close()
	{
		if (null != this.Reader)
		{
	        this.Reader.Close();
	        this.Reader = null;
		}
	}

	public string[] ReadLine()
	{
		if (this.IsError || this.Reader.EndOfStream)
		{
			return null;
		}

		string[] ss = this.Regex.Split(this.Reader.ReadLine());
		for (int i = 0; i < ss.Length; i++)
		{
			if (!string.IsNullOrEmpty(ss[i]) &&
				ss[i][0] == '\"')
			{
	            ss[i] = ss[i].Substring(1, ss[i].Length - 2);
			}
		}
		
		return ss;
	}


    public bool IsError
    {
        get { return (null == this.Reader); }
    }

	~CSVParser()
	{
		if(!isDispose)
			Dispose();
	}
	
	public void Dispose()
	{
		if(isDispose)
			return;
		
		isDispose = true;
        this.Close();
		System.GC.SuppressFinalize(this);
	}
}
