/*
 * Describes one song disc. Open sets its id, credits and sizes, while ownership and difficulty are
 * read live from CGameSystem. It also builds and caches the names and paths of its pack,
 * background video and eyecatch image, and opens and closes the pack through FPackForCS. All path
 * getters start from Name, cache their result and share one static StringBuilder. A static list
 * tracks discs whose pack is open, so OpenPack can evict the oldest entries, and ClosePackAll and
 * ClosePackAnotherAll can release them in bulk.
 */
using System;
using UnityEngine;

// Disc ids Startup passes as the root of the dummy DLC; the disc content lies in the download folder.
public enum DISC_ID_DEF { DISC_ID_DJMAX = (int)NFLU.PATH_T.Cache, }

/// <summary>
/// 아이템 디스크 정보
/// </summary>
public sealed class DiscInfo
{
	/// <summary>
	/// Values 0 to 5 are three patterns for line count 3 and then three for line count 4;
	/// ToPatternType depends on this order. Term equals _4_1, the first 4-line value.
	/// </summary>
	public enum PATTERN_TYPE
	{
		_3_1 = 0,
		_3_2,
		_3_3,
		_4_1,
		_4_2,
		_4_3,

		MaxNum,
		Invalid = MaxNum,
		Term = _4_1,
	};

	/// <summary>
	/// The order Original, Premium, Signature matches the offsets 0, 1 and 2 that ToPatternType
	/// adds to the first pattern of a line count.
	/// </summary>
	public enum PATTERN_TYPE_NAME
	{
		Original,
		Premium,
		Signature,

		MaxNum,
		Invalid = MaxNum,
	};


	#region Info

	#region meta
	public int Id { get; private set; }
	/// <summary>
	/// Fetched from CGameSystem on first use and cached, but it is queried again on every call
	/// while the result is empty. Every path getter builds on this value.
	/// </summary>
	public string Name
	{
		get
		{
			if (string.IsNullOrEmpty(NameRaw))
				NameRaw = CGameSystem.ToStr(CGameSystem.GetSongInfo_Name(Id));
			return NameRaw;
		}
	}
	string NameRaw;
	/// <summary>
	/// Looks up the item table by Id. On an exception it logs and returns an empty string without
	/// caching it, so the next call tries the lookup again.
	/// </summary>
	public string ResourceName
	{
		get
		{
			if (string.IsNullOrEmpty(ResourceNameRaw))
			{ //ImageSelectedName
				try
				{
					ResourceNameRaw = TDM.ItemTable.Items[Id].ImageSelectedName;
				}
				catch (Exception e)
				{ 
					Debug.LogWarning(Id + " not found Item");
					Debug.LogWarning(e);
					return string.Empty;
				}
			}
			return ResourceNameRaw;
		}

	}
	string ResourceNameRaw;
	#endregion

	#region state
	public bool IsPurchased
	{
		get
		{
			return CGameSystem.IsOwnSong(Id);
		}

	}
	/// <summary>
	/// Reads a separate CGameSystem query from IsPurchased, so the two flags may differ for the
	/// same disc.
	/// </summary>
	public bool IsHaved
	{
		get
		{
			return CGameSystem.IsHaveSong(Id);
		}
	}
	/// <summary>
	/// True whenever the disc is not purchased; ExtractList treats such discs as Disabled.
	/// </summary>
	public bool IsSales
	{
		get
		{
			return IsPurchased == false;
		}
	}
	public bool IsLocked
	{
		get { return CGameSystem.IsLocked(Id); }
	}
	public bool OriginalBga
	{
		get
		{
			// True only when the string from CGameSystem compares equal to "Y".
			return 0 == "Y".CompareTo(CGameSystem.ToStr(CGameSystem.GetSongInfo_Original_Bga_yn(Id)));
		}
	}
	public short GetDifficulty(PATTERN_TYPE patternType)
	{
		return (short)CGameSystem.GetSongInfo_Difficulty(Id, (int)patternType);
	}
	#endregion

	#region detail
	public string FullName { get; private set; }
	public string Genre { get; private set; }
	public string MusicArtist { get; private set; }
	public string ComposedBy { get; private set; }
	public string SungBy { get; private set; }
	public string Featuring { get; private set; }
	public string ArrangedBy { get; private set; }
	public string VisualizedBy { get; private set; }
	#endregion

	#region external data
	public long ByteSizeFpk { get; private set; }
	public long ByteSizeBga { get; private set; }
	public long ByteSizeFullEyecat {
		get
		{
			// A fixed 2097152 bytes (2 MiB) for every disc, added into ByteSize.
			return 2097152;
		}
	}


	/// <summary>
	/// Pairs each 3-line and 4-line pattern with its name; MaxNum and Invalid map to
	/// PATTERN_TYPE_NAME.MaxNum.
	/// </summary>
	public static PATTERN_TYPE_NAME ToPatternTypeName(PATTERN_TYPE patternType)
	{
		if (patternType == PATTERN_TYPE._3_1 || patternType == PATTERN_TYPE._4_1)
		{
			return PATTERN_TYPE_NAME.Original;
		}
		else if (patternType == PATTERN_TYPE._3_2 || patternType == PATTERN_TYPE._4_2)
		{
			return PATTERN_TYPE_NAME.Premium;
		}
		else if (patternType == PATTERN_TYPE._3_3 || patternType == PATTERN_TYPE._4_3)
		{
			return PATTERN_TYPE_NAME.Signature;
		}
		return PATTERN_TYPE_NAME.MaxNum;
	}

	public static PATTERN_TYPE ToPatternType(PATTERN_TYPE_NAME patternTypeName, int line)
	{
		var delta = line - 3;
		var i = (int)PATTERN_TYPE._3_1 + (delta) * 3;
		if (0 > i)
		{
			return PATTERN_TYPE.Invalid;
		}

		var start = (PATTERN_TYPE)(i);
		if (patternTypeName == PATTERN_TYPE_NAME.Original)
		{
			return start;
		}
		else if (patternTypeName == PATTERN_TYPE_NAME.Premium)
		{
			return start + 1;
		}
		else if (patternTypeName == PATTERN_TYPE_NAME.Signature)
		{
			return start + 2;
		}
		return PATTERN_TYPE.Invalid;
	}

	public static int ToPatternLine(PATTERN_TYPE patternType)
	{
		// Any value from _4_1 upward, including MaxNum and Invalid, reports 4 lines.
		if (patternType >= PATTERN_TYPE._4_1)
		{
			return 4;
		}
		return 3;
	}
	public void Open(
		int discId,
		string fullName, string genre, string musicArtist, string composedBy, string sungBy, string featuring, string arrangedBy, string visualizedBy,
		long byteSizeFpk, long byteSizeBga)
	{
		this.Id = discId;
		this.FullName = fullName;
		this.Genre = genre;
		this.MusicArtist = musicArtist;
		this.ComposedBy = composedBy;
		this.SungBy = sungBy;
		this.Featuring = featuring;
		this.ArrangedBy = arrangedBy;
		this.VisualizedBy = visualizedBy;
		this.ByteSizeFpk = byteSizeFpk;
		this.ByteSizeBga = byteSizeBga;
		// -1 marks that no pack handle is held; ClosePack checks for it before calling
		// fpack_close.
		this.PackId = -1;
	}

	/// <summary>
	/// Only Id and the cached name are reset. Details, sizes, cached paths and the pack state keep
	/// their values.
	/// </summary>
	public void Close()
	{
		this.Id = 0;
		this.NameRaw = null;
	}
	#endregion

	#endregion

	public long ByteSize
	{
		get
		{
			// With the sizes that DiscStock.Build passes, this is 10 MiB + 15 MiB + 2 MiB =
			// 28311552 bytes.
			return ByteSizeFpk + ByteSizeBga + this.ByteSizeFullEyecat;
		}
	}


	#region Installed
	public static string DiscDirectoryPath { get { return "disc/"; } }
	public static string PtDirectoryPath { get { return "pt/"; } }
	/// <summary>
	/// The three checks look at the disk on every call and are not cached.
	/// </summary>
	public bool IsInstalledFpk { get { return System.IO.File.Exists(InstallPathFull); } }
	public bool IsInstalledBga { get { return System.IO.File.Exists(BgaPathFull); } }
	public bool IsInstalledFullEyecat { get { return System.IO.File.Exists(FullEyecatchPathFull); } }

	/// <summary>
	/// A partly installed disc, with one or two of the three files present, is neither installed
	/// nor uninstalled.
	/// </summary>
	public bool IsInstalled { get { return IsInstalledFpk && IsInstalledBga && this.IsInstalledFullEyecat; } }
	public bool IsUninstalled { get { return IsInstalledFpk == false && IsInstalledBga == false && IsInstalledFullEyecat==false; } }


	/// <summary>
	/// Each delete has its own try block, so a failure on one file is logged and the other files
	/// are still attempted.
	/// </summary>
	public void Uninstall()
	{
		try
		{
			if (IsInstalledFpk)
				System.IO.File.Delete(InstallPathFull);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}

		try
		{
			if (IsInstalledBga)
				System.IO.File.Delete(BgaPathFull);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}

		try
		{
			if (this.IsInstalledFullEyecat)
				System.IO.File.Delete(this.FullEyecatchPathFull);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
	}


	#region installedPath
	public string InstallName { get 
	{ 
		if (string.IsNullOrEmpty(_InstallName))
		{
			// SBPathInternal is shared by every instance and every path getter, so each getter
			// sets Length to 0 before appending.
			SBPathInternal.Length = 0;
			_InstallName = SBPathInternal.Append(this.Name).Append(".fpk").ToString();
		}
		return _InstallName;
	} }
	private string _InstallName;


	public string InstallPath
	{
		get
		{
			if (string.IsNullOrEmpty(_InstallPath))
			{
				// Read into a local before the builder is reset, because InstallName itself may
				// use the same builder. Example: Name "abc" gives "abc.fpk" and then
				// "disc/abc.fpk".
				var name = InstallName;

				SBPathInternal.Length = 0;
				_InstallPath = SBPathInternal.Append(DiscDirectoryPath)
					.Append(name)
				.ToString();
			}
			return _InstallPath;
		}
	}
	private string _InstallPath;

	public string InstallPathFull 
	{
		get
		{
			if (string.IsNullOrEmpty(_InstallPathFull))
			{
				// Resolves the relative path under the Cache root through NFL.MakePath.
				// IsInstalledFpk and OpenPack use this full path.
				_InstallPathFull = NFL.MakePath((int)NFLU.PATH_T.Cache, InstallPath);
			}
			return _InstallPathFull;
		}
	}
	private string _InstallPathFull;
	#endregion

	#region bgaPath

	public string BgaName
	{
		get
		{
			if (string.IsNullOrEmpty(_BgaName))
			{
				SBPathInternal.Length = 0;
				_BgaName = SBPathInternal.Append(this.Name).Append(".webm").ToString();
			}
			return _BgaName;
		}
	}
	private string _BgaName;

	public string BgaPath
	{
		get
		{
			if (string.IsNullOrEmpty(_BgaPath))
			{
				var name = BgaName;

				SBPathInternal.Length = 0;
				_BgaPath = SBPathInternal.Append(DiscDirectoryPath).Append(name).ToString();
			}
			return _BgaPath;
		}
	}
	private string _BgaPath;

	public string BgaPathFull
	{
		get
		{
			if (string.IsNullOrEmpty(_BgaPathFull))
			{
				_BgaPathFull = NFL.MakePath((int)NFLU.PATH_T.Cache, BgaPath);
			}
			return _BgaPathFull;
		}
	}
	private string _BgaPathFull;

	public string BgaUriFull
	{
		get
		{
			// Same relative path as BgaPathFull, but passed to NFL.MakeUrl to get a URL form.
			if (string.IsNullOrEmpty(_BgaUriFull))
				_BgaUriFull = NFL.MakeUrl((int)NFLU.PATH_T.Cache, BgaPath);
			return _BgaUriFull;
		}
	}
	private string _BgaUriFull;
	#endregion

	#region thumbPath

	public string FullEyecatchName
	{
		get
		{
			if (string.IsNullOrEmpty(_FullEyecatchName))
			{
				SBPathInternal.Length = 0;
				_FullEyecatchName = SBPathInternal.Append(this.Name).Append(".png").ToString();
			}
			return _FullEyecatchName;
		}
	}
	private string _FullEyecatchName;

	public string FullEyecatchPath
	{
		get
		{
			if (string.IsNullOrEmpty(_FullEyecatchPath))
			{
				var name = FullEyecatchName;
				SBPathInternal.Length = 0;
				_FullEyecatchPath = SBPathInternal.Append("eye/").Append(name).ToString();
			}
			return _FullEyecatchPath;
		}
	}
	private string _FullEyecatchPath;

	public string FullEyecatchPathFull
	{
		get
		{
			if (string.IsNullOrEmpty(_FullEyecatchPathFull))
			{
				var path = FullEyecatchPath;
				SBPathInternal.Length = 0;
				// Unlike the pack and video, the eyecatch full path is not resolved through NFL.
				// It is WWWImage.STR_SAVE_DIR_PATH followed by "eye/" and the .png name.
				_FullEyecatchPathFull = SBPathInternal.Append(WWWImage.STR_SAVE_DIR_PATH).Append(path).ToString();
			}
			return _FullEyecatchPathFull;
		}
	}
	private string _FullEyecatchPathFull;

	public string FullEyecatchUrl
	{
		get
		{
			if (string.IsNullOrEmpty(_FullEyecatchUrl))
			{
				var name = FullEyecatchName;
				SBPathInternal.Length = 0;
				_FullEyecatchUrl = SBPathInternal.Append("http://cdn.example/dmq/viewImg/eye/").Append(name).ToString();
			}
			return _FullEyecatchUrl;
		}
	}
	private string _FullEyecatchUrl;
	#endregion

	#endregion


	#region Pack
	public int PackId { get; private set; }
	public bool IsPackOpened { get; private set; }
	public string PackHostFolder
	{
		get
		{
			// Returns null while no pack is open. The cached value takes the form "<PackId>:/",
			// for example "5:/".
			if (IsPackOpened == false)
				return null;
			if (string.IsNullOrEmpty(_PackHostFolder))
			{
				SBPackHost.Length = 0;
				_PackHostFolder = SBPackHost.Append(PackId).Append(':').Append('/').ToString();
			}
			return _PackHostFolder;
		}
	}
	private string _PackHostFolder;
	public string PackUriHeader
	{
		get
		{
			if (IsPackOpened == false)
				return null;
			if (string.IsNullOrEmpty(_PackUriHeader))
			{
				var folder = PackHostFolder;
				SBPackUri.Length = 0;
				_PackUriHeader = SBPackUri.Append("fpk://").Append(folder).ToString();
			}
			return _PackUriHeader;
		}
	}
	private string _PackUriHeader;

	private static System.Text.StringBuilder SBPathInternal = new System.Text.StringBuilder(1024);
	private static System.Text.StringBuilder SBPackHost = new System.Text.StringBuilder(8);
	private static System.Text.StringBuilder SBPackUri = new System.Text.StringBuilder(1024);


	/// <summary>
	/// Discs whose pack is open, oldest first. OpenPack keeps this list below three entries before
	/// it adds a new one.
	/// </summary>
	private static FastArray<DiscInfo> UsingPackList = new FastArray<DiscInfo>(4);

	public void OpenPack()
	{
		if (IsPackOpened)
			return;
		// Set before opening so that a repeated call returns early. If the open fails, ClosePack
		// resets it to false.
		IsPackOpened = true;
		if (UsingPackList.Count >= 3)
		{
			// Each ClosePack removes its disc from the list, so the loop ends once two or fewer
			// remain.
			while (UsingPackList.Count >= 3)
			{
				UnityEngine.Debug.Log(UsingPackList[0].Name);
				UsingPackList[0].ClosePack();
			}
		}
		var old = UsingPackList.IndexOf(this);
		if (old == -1)
			UsingPackList.Add(this);

		var newId = 0;
		// A negative return is treated as an error code. It is logged, and the disc is closed
		// again and removed from the list.
		if (0 > (newId = FPackForCS.fpack_open(this.InstallPathFull.Length, this.InstallPathFull, 1, System.IntPtr.Zero, System.IntPtr.Zero)))
		{
			Debug.LogError("FPK LOAD ERR = " + newId);
			ClosePack();
			return;
		}

		PackId = newId;
	}
	public void ClosePack()
	{
		// Removes the disc from the tracking list before releasing the handle, and is harmless to
		// call on a disc that is not open.
		var ret = UsingPackList.IndexOf(this);
		if(ret != -1)
			UsingPackList.RemoveAt(ret);

		if (PackId != -1)
			FPackForCS.fpack_close(PackId);
		PackId = -1;
		_PackHostFolder = null;
		_PackUriHeader = null; 
		IsPackOpened = false;
	}
	public static void ClosePackAll()
	{

		while (UsingPackList.Count > 0)
		{
			// Closes from the end, and each ClosePack removes its own entry, so the loop shrinks
			// the list until it is empty.
			UsingPackList[UsingPackList.Count - 1].ClosePack();
		}
		UsingPackList.Clear();
	}
	public static void ClosePackAnotherAll(DiscInfo selected)
	{
		// Pops from the end and closes every disc whose Id differs from the selected one. Entries
		// of the selected disc are only removed, so its pack stays open. The selected disc is then
		// added back as the only entry. If nothing is selected or its pack is not open, all packs
		// are closed.
		if (selected != null && selected.IsPackOpened)
		{
			while (UsingPackList.Count > 0)
			{
				int index = UsingPackList.Count-1;
				DiscInfo pop = UsingPackList[index];
				if (selected.Id != pop.Id)
				{
					pop.ClosePack();
				}
				else
				{
					UsingPackList.RemoveAt(index);
				}
			}
			UsingPackList.Add(selected);
		}
		else
		{
			ClosePackAll();
		}
	}
	#endregion
}
