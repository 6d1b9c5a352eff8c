/*
 * Builds a map from achievement id to AchieveData out of CSV rows and keeps a one-shot new-unlock
 * flag mirrored in PlayerPrefs. Open clears the map and rebuilds it, and Close needs Open to have
 * created the map first.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class AchieveTable {
	public enum BUILD_IDX {
		N_ID = 0,
		N_NAME = 1,
		N_DESC = 2,
		N_DESC_C = 3,
		
		MaxNum
	}

	#region property
	public AchieveData this[int id] {
		get {
			// An id that is not in the CSV throws KeyNotFoundException.
			return Map[id];
		}
	}
	
	/// <summary>
	/// 신규 해금업적이 있는지. 1회용임.
	/// </summary>
	public bool IsNew { get; private set; }
	#endregion

	#region field
	private Dictionary<int, AchieveData> Map;
	#endregion

	#region operations
	public void Open(byte[] csvFileByte) {
		if (null == Map) {
			Map = new Dictionary<int, AchieveData>(1024);
		} else {
			Close();
		}

		Build(csvFileByte);
	}

	public void Close() {
		Map.Clear();
	}
	
	public void SetNew(bool isNew) {
		if (isNew != IsNew) {
			IsNew = isNew;
			
			PlayerPrefs.SetInt("_my_a_isnew", IsNew ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	#region internal
	private void Build(byte[] csvFileByte) {
		CSVParser parser = new CSVParser(csvFileByte);
		string[] lineStr;
		
		while (null != (lineStr = parser.ReadLine())) {
			int id = int.Parse(lineStr[(int) BUILD_IDX.N_ID]);
			string title = lineStr[(int) BUILD_IDX.N_NAME];
			string contentsN = lineStr[(int) BUILD_IDX.N_DESC];
			string contentsC = lineStr[(int) BUILD_IDX.N_DESC_C];
			
			AchieveData content = new AchieveData();
			content.Open(id, title, contentsN, contentsC);
			
			// Dictionary.Add throws on a repeated id, which stops the build with the earlier rows
			// kept.
			Map.Add(id, content);
		}

		// Restores the saved flag, falling back to its current value when nothing was stored.
		IsNew = 1 == PlayerPrefs.GetInt("_my_a_isnew", IsNew ? 1 : 0);
	}
	#endregion
	#endregion
}
