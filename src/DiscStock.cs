/*
 * Builds and holds the table of all discs from CSV bytes, storing each DiscInfo at the index equal
 * to its id. It keeps four id lists that the UpdateSort methods refill and order by id,
 * difficulty, song name or artist. ExtractList filters a list of ids by purchase, install and lock
 * state. Open must run before any other member, since it allocates the storage that the others
 * read.
 */
using System;

using UnityEngine;

public sealed class DiscStock
{
	public const int DISC_MAX_NUM = 1024;
	private FixedArray<DiscInfo> Array = null;

	#region dataRef
	/// <summary>
	/// Indexes by disc id and returns null for any id in range that no CSV row filled.
	/// </summary>
	public DiscInfo this[int discId] { get { return Array[discId]; } }
	public int Count { get { return Array.Count; } }
	#endregion
	#region sort
	public FixedValueArray<int> SortedList4Id { get; private set; }
	public FixedValueArray<int> SortedList4Difficulty { get; private set; }
	public FixedValueArray<int> SortedList4Song { get; private set; }
	public FixedValueArray<int> SortedList4Artist { get; private set; }
	#endregion

	public enum BUILD_IDX
	{
		N_ID = 0,
		N_FULLNALE,
		N_GENRE,
		N_ARTIST,
		N_COMPOSED_BY,
		N_SINGER,
		N_FEAT_BY,
		N_ARRANGED_BY,
		N_VISUALIZED_BY,
		MaxNum
	};

	/// <summary>
	/// The first call allocates the 1024-slot table. Later calls close the existing discs first,
	/// and every call allocates new sort lists before parsing.
	/// </summary>
	public void Open(byte[] csvFileByte)
	{
		if (Array == null)
			Array = new FixedArray<DiscInfo>(DISC_MAX_NUM, DISC_MAX_NUM);
		else
			Close();
		this.SortedList4Id = new FixedValueArray<int>(DISC_MAX_NUM);
		this.SortedList4Difficulty = new FixedValueArray<int>(DISC_MAX_NUM);
		this.SortedList4Song = new FixedValueArray<int>(DISC_MAX_NUM);
		this.SortedList4Artist = new FixedValueArray<int>(DISC_MAX_NUM);
		Build(csvFileByte);
	}

	/// <summary>
	/// Requires a prior Open, since it reads Array and the sort lists. Each stored disc is closed
	/// and its slot set to null.
	/// </summary>
	public void Close()
	{
		for (int i = 0, iLen = Array.Count; i < iLen; i++)
		{
			var disc = Array[i];
			if (disc != null)
			{
				disc.Close();
				Array[i] = null;
			}
		}
		SortedList4Id.Clear();
		SortedList4Difficulty.Clear();
		SortedList4Song.Clear();
		SortedList4Artist.Clear();
	}
	private void Build(byte[] csvFileByte)
	{
		CSVParser csvParser = new CSVParser(csvFileByte);
		string[] rows = null;
		while ((rows = csvParser.ReadLine()) != null)
		{
			// int.Parse throws on a non-numeric id. The id must be 0 to 1023 to fit the table, and
			// a repeated id replaces the earlier row.
			int id = int.Parse(rows[(int)BUILD_IDX.N_ID]);

			DiscInfo data = new DiscInfo();
			// Each row needs at least nine columns, one for each BUILD_IDX value before MaxNum.
			// Every disc gets the same fixed pack and video sizes.
			data.Open(id, 
				rows[(int)BUILD_IDX.N_FULLNALE], 
				rows[(int)BUILD_IDX.N_GENRE],
				rows[(int)BUILD_IDX.N_ARTIST],
				rows[(int)BUILD_IDX.N_COMPOSED_BY],
				rows[(int)BUILD_IDX.N_SINGER],
				rows[(int)BUILD_IDX.N_FEAT_BY],
				rows[(int)BUILD_IDX.N_ARRANGED_BY],
				rows[(int)BUILD_IDX.N_VISUALIZED_BY],
				10L * 1024 * 1024,
				15L * 1024 * 1024
				);
			Array[id] = data;
		}
	}

	public void UpdateSortAll()
	{
		this.UpdateSortByIdAll();
		this.UpdateSortByDifficultyAll();
		this.UpdateSortBySongAll();
		this.UpdateSortByArtistAll();
	}
	public void UpdateSortByIdAll()
	{
		// No sort is needed here, because ClearAndCollect walks the table by index, and the index
		// equals the id, so ids come out ascending.
		ClearAndCollect(this.SortedList4Id);
	}
	public void UpdateSortByDifficultyAll()
	{
		ClearAndCollect(this.SortedList4Difficulty);
		this.SortedList4Difficulty.Sort(SortByDifficulty);
	}
	public void UpdateSortBySongAll()
	{
		ClearAndCollect(this.SortedList4Song);
		this.SortedList4Song.Sort(SortBySong);
	}
	public void UpdateSortByArtistAll()
	{
		ClearAndCollect(this.SortedList4Artist);
		this.SortedList4Artist.Sort(SortByArtist);
	}
	public bool IsEnableDisc(int discId)
	{
		if (0 > discId)
			return false;
		if (Array.Count <= discId)
			return false;
		if (Array[discId] == null)
			return false;
		if (Array[discId].Name == null || Array[discId].Name.Length == 0)
			return false;
		return true;
	}

	/// <summary>
	/// Adds only the ids of filled slots, in table order, after clearing the list.
	/// </summary>
	public void ClearAndCollect(FixedValueArray<int> discIdList)
	{
		discIdList.Clear();
		for (int i=0,iLen= Array.Count; i<iLen ; i++)
		{
			var disc = Array[i];
			if (disc != null)
			{
				discIdList.Add(disc.Id);
			}
		}
	}

	public int SortById(int x, int y)
	{
		return x < y ? -1 : x > y ? 1 : 0;
	}
	public int SortByDifficulty(int x, int y)
	{
		// x and y are disc ids used as table indices.
		var src = this.Array[x];
		var dst = this.Array[y];
		var srcValue = src.GetDifficulty(DiscInfo.PATTERN_TYPE._3_1) + src.GetDifficulty(DiscInfo.PATTERN_TYPE._3_2) + src.GetDifficulty(DiscInfo.PATTERN_TYPE._3_3);
		var dstValue = dst.GetDifficulty(DiscInfo.PATTERN_TYPE._3_1) + dst.GetDifficulty(DiscInfo.PATTERN_TYPE._3_2) + dst.GetDifficulty(DiscInfo.PATTERN_TYPE._3_3);
		// Sorts by the sum of the three 3-line difficulties, with ties broken by FullName.
		// Example: 3+6+9 = 18 sorts after 4+6+7 = 17.
		return srcValue < dstValue ? -1 : srcValue > dstValue ? 1 : src.FullName.CompareTo(dst.FullName);
	}
	public int SortBySong(int x, int y)
	{
		return this.Array[x].FullName.CompareTo(this.Array[y].FullName);
	}
	public int SortByArtist(int x, int y)
	{
		return this.Array[x].MusicArtist.CompareTo(this.Array[y].MusicArtist);
	}


	public enum EXTRACT_T
	{
		Enabled,	//구매 및 설치
		PurchasedAndNotInstalled, //구매했으나 설치되지 않음
		Purchased,	//구매함
		Disabled,	//구매불가능
	}

	public FastValueArray<int> ExtractList(FastValueArray<int> origin, EXTRACT_T type)
	{
		// Keeps the order of origin. Every id in origin must have a stored disc, because disc is
		// used without a null check.
		FastValueArray<int> vArr = new FastValueArray<int>(origin.Count);
		for (int i = 0, iLen = origin.Count; i < iLen; i++)
		{
			var discId = origin[i];
			var disc = this[discId];

			switch (type)
			{
				case EXTRACT_T.Enabled:
					if (disc.IsPurchased && disc.IsInstalled)
						vArr.Add(discId);
					break;
				case EXTRACT_T.PurchasedAndNotInstalled:
					if (disc.IsPurchased && disc.IsInstalled == false)
						vArr.Add(discId);
					break;
				case EXTRACT_T.Purchased:
					if (disc.IsPurchased)
						vArr.Add(discId);
					break;
				case EXTRACT_T.Disabled:
					// Includes any disc that is unpurchased or locked, so a purchased but locked
					// disc is also listed here.
					if (disc.IsSales || disc.IsLocked)
						vArr.Add(discId);
					break;
			}
		}
		return vArr;
	}

}
