/*
 * Supplies the fixed settings a play session reads. Awake parses 13 rows of judgement figures from
 * a CSV text resource into five parallel arrays, and the remaining values come from the
 * inspector-serialized Info object. Open must run after Awake and before the padding getters are
 * used, because it converts the screen-relative game rect and paddings into pixels using the
 * current Screen size. Integer settings are exposed as uint casts of the inspector ints. Reset and
 * Close keep no state and do nothing.
 */
using System;
using UnityEngine;
using TALRARA;

/**
 DMT設定クラス
 */
public sealed class OBRAZOUnityConfig : MonoBehaviour, IDMTConfig
{
	// 各判定
	public int[] JUDGE_SCORE { get; private set; }
	/// <summary>
	/// Like JUDGE_SCORE, this array and the next three hold one entry per CSV row, 13 in all, and
	/// stay null until Awake runs.
	/// </summary>
	public float[] LIFEGAUGE { get; private set; }
	public float[] FEVERGAUGE { get; private set; }
	public int[] JUDGEMENT_MSTIME_DELTA { get; private set; }
	public float[] JUDGEMENT_RATE { get; private set; }

	// What the prefab holds; the field defaults stand for it: a full-screen game rect, two measures a line.
	[Serializable]
	public sealed class Inspector
	{
		public float GAME_RECT_LEFT;
		public float GAME_RECT_TOP;
		public float GAME_RECT_RIGHT = 1;
		public float GAME_RECT_BOTTOM = 1;

		[Serializable]
		public sealed class Padding
		{
			public float TOP;
			public float CENTER_UP;
			public float CENTER_DOWN;
			public float BOTTOM;
		}
		/// <summary>
		/// Each entry is one padding set, selected by index n in the GetGameRectPadding getters,
		/// and every value is a fraction of Screen.height.
		/// </summary>
		public Padding[] GAME_RECT_PADDING = { new Padding(), new Padding(), new Padding() };

		public float TIMELINE_LR_START;
		public float TIMELINE_LR_END = 1;
		public float TIMELINE_RL_START = 1;
		public float TIMELINE_RL_END;

		public int SPEED1_MEASURE_COUNT = 2;
		public int SPEED2_MEASURE_COUNT = 1;
		public int DEFAULT_MEASURE;
		public int BEAT_PER_COMBO = 4;
		public int LONG_NO_BREAK;
		public int FRONT_TOUCH_DISTANCE = 80;
		public int BACK_TOUCH_DISTANCE;
		public int DEFAULT_DRAG_ATTR = 100;
		public float LIFE_MAX = 100;
		public int FEVER_MS = 10000;
		public float FEVER_COUNT = 1;
	}
	public Inspector Info = new Inspector();

	// ゲーム描画範囲
	OBRAZORect gameRect;
	public OBRAZORect GAME_RECT { get { return gameRect; } }
	/// <summary>
	/// Open builds this as [set][0..3], holding top, center-up, center-down and bottom in whole
	/// pixels; it is null until then.
	/// </summary>
	int[][] GAME_RECT_PADDING;
	public int GetGameRectPaddingTop(int n) { return GAME_RECT_PADDING[n][0]; }
	public int GetGameRectPaddingCenterUp(int n) { return GAME_RECT_PADDING[n][1]; }
	public int GetGameRectPaddingCenterDown(int n) { return GAME_RECT_PADDING[n][2]; }
	public int GetGameRectPaddingBottom(int n) { return GAME_RECT_PADDING[n][3]; }


	// タイムライン
	public float TIMELINE_LR_START { get { return Info.TIMELINE_LR_START; } }
	public float TIMELINE_LR_END { get { return Info.TIMELINE_LR_END; } }
	public float TIMELINE_RL_START { get { return Info.TIMELINE_RL_START; } }
	public float TIMELINE_RL_END { get { return Info.TIMELINE_RL_END; } }

	/// <summary>
	/// These are unchecked int-to-uint casts, so a negative inspector value such as -1 comes out as
	/// 4294967295.
	/// </summary>
	public uint SPEED1_MEASURE_COUNT { get { return (uint)Info.SPEED1_MEASURE_COUNT; } }
	public uint SPEED2_MEASURE_COUNT { get { return (uint)Info.SPEED2_MEASURE_COUNT; } }
	public uint DEFAULT_MEASURE { get { return (uint)Info.DEFAULT_MEASURE; } }
	public uint BEAT_PER_COMBO { get { return (uint)Info.BEAT_PER_COMBO; } }
	public uint LONG_NO_BREAK { get { return (uint)Info.LONG_NO_BREAK; } }
	public uint FRONT_TOUCH_DISTANCE { get { return (uint)Info.FRONT_TOUCH_DISTANCE; } }
	public uint BACK_TOUCH_DISTANCE { get { return (uint)Info.BACK_TOUCH_DISTANCE; } }
	public uint DEFAULT_DRAG_ATTR { get { return (uint)Info.DEFAULT_DRAG_ATTR; } }
	public float LIFE_MAX { get { return Info.LIFE_MAX; } }
	public uint FEVER_MS { get { return (uint)Info.FEVER_MS; } }
	public float FEVER_COUNT { get { return Info.FEVER_COUNT; } }

	void Awake()
	{
		JUDGE_SCORE = new int[13];
		LIFEGAUGE = new float[13];
		FEVERGAUGE = new float[13];
		JUDGEMENT_MSTIME_DELTA = new int[13];
		JUDGEMENT_RATE = new float[13];

		TextAsset csvFile = ResourcesLoader.Load("Tables/judgement.csv") as TextAsset;
		if (null == csvFile)
		{
			throw new Exception("ERROR: Resources/tables/judgement.csv not found.");
		}

		CSVParser csv = new CSVParser(csvFile.bytes);
		{
			string[] strLine;
			for (uint i = 0; i < 13; ++i)
			{
				strLine = csv.ReadLine();

				// Column 0 is skipped and columns 1 to 5 feed the five tables. float.Parse uses
				// the current culture, so the file's decimal separator has to match it.
				JUDGE_SCORE[i] = int.Parse(strLine[1]);
				LIFEGAUGE[i] = float.Parse(strLine[2]);
				FEVERGAUGE[i] = float.Parse(strLine[3]);
				JUDGEMENT_MSTIME_DELTA[i] = int.Parse(strLine[4]);
				JUDGEMENT_RATE[i] = float.Parse(strLine[5]);
			}
		}

		// The parsed numbers now live in the arrays, so the text asset can be released at once.
		Resources.UnloadAsset(csvFile);
	}

	public void Open(OBRAZOScorePlayer scorePlayer)
	{
		// OBRAZORect keeps edges, not a size. With the default fractions on a 1920x1080 screen
		// this gives left 0, top 0, right 1920 and bottom 1080.
		gameRect = new OBRAZORect(
			Info.GAME_RECT_LEFT * Screen.width,
			Info.GAME_RECT_TOP * Screen.height,
			Info.GAME_RECT_RIGHT * Screen.width,
			Info.GAME_RECT_BOTTOM * Screen.height);

		var max = Info.GAME_RECT_PADDING.Length;
		GAME_RECT_PADDING = new int[max][];
		// This is rebuilt on every Open, so the current screen height is used. The int cast
		// truncates: a TOP of 0.0333 at height 1080 gives 35.96, stored as 35.
		for (int i = 0; i < max; ++i)
		{
			GAME_RECT_PADDING[i] = new int[4];
			GAME_RECT_PADDING[i][0] = (int)(Info.GAME_RECT_PADDING[i].TOP * Screen.height);
			GAME_RECT_PADDING[i][1] = (int)(Info.GAME_RECT_PADDING[i].CENTER_UP * Screen.height);
			GAME_RECT_PADDING[i][2] = (int)(Info.GAME_RECT_PADDING[i].CENTER_DOWN * Screen.height);
			GAME_RECT_PADDING[i][3] = (int)(Info.GAME_RECT_PADDING[i].BOTTOM * Screen.height);
		}
	}
	public void Reset(OBRAZOScorePlayer scorePlayer) { }
	public void Close(OBRAZOScorePlayer scorePlayer) { }
}
