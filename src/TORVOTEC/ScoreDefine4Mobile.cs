/*
 * Fixed limits and defaults for mobile score data, plus a lookup that maps each of the 32 track
 * indices to the size of its event buffer. The loader uses that size both to allocate a track's
 * events and to decide whether a track is loaded at all.
 */
namespace TORVOTEC
{
//------------------------------------------------------------------
/*
 *  Define
 */
public static class ScoreDefine4Mobile
{
	//--------------------------------------------------------------
	// イベントの最大数
	public const uint EVENT_MAX_NUM = 6000; // 曲の長さ4分 * 最高BPM 400 = 1600 note * レイヤー上限3 = 4800 event

	//--------------------------------------------------------------
		// noteイベントの最大数
	public const uint EVENT_NOTE_MAX_NUM = 512;
		// CC:Option9 LONGイベントの最大数
	public const uint EVENT_OPTION_L_MAX_NUM = 100;
		// CC:Option8 SHORTイベントの最大数
	public const uint EVENT_OPTION_S_MAX_NUM = 16;
		// rpn実装?Effectイベントの最大数
	public const uint EVENT_OPTION_E_MAX_NUM = 0;
		// サウンドイベント
	public const uint EVENT_SOUND_MAX_NUM = 512; // いまどこにも使われていない...

	//--------------------------------------------------------------
		// トラックの最大数
	public const uint TRACK_MAX_NUM = 32;
		// トラックの音階イベントの最大同時発音数
	public const uint TRACK_NOTE_MAX_NUM = 4;
		// トラックのCC:Option9 LONGイベントの最大同時発音数
	public const uint TRACK_OPTION_L_MAX_NUM = 4; 
		// トラックのCC:Option8 SHORTイベントの最大同時発音数
	public const uint TRACK_OPTION_S_MAX_NUM = 4; 
		// トラックのrpn実装?Effectイベントの最大同時発音数
	public const uint TRACK_OPTION_E_MAX_NUM = 8; 
		// トラックのサウンドイベントの最大同時発音数
	public const uint TRACK_SOUND_MAX_NUM = 12; 

	//--------------------------------------------------------------
		// 音色情報の最大数
	public const uint AUDIO_MAX_NUM = 1024;
	public const uint VOLUME_DEF_NUM = 127; // 音量初期値
	public const uint VOLUME_MAX_NUM = 127;
	public const uint PAN_CENTER_NUM = 64;
	public const uint PAN_MAX_NUM = 128;

	//--------------------------------------------------------------
		// 音楽情報の定義
	public const uint TPM_DEF_NUM = 192;	// 1小節のティック数
	public const uint TPB_DEF_NUM = 48; 	// 1拍のティック数
	public const uint BPM_DEF_NUM = 4; 		// 1拍は四分音符
	public const uint DUR_DEF_NUM = 6;

	//--------------------------------------------------------------
		// トラック別のイベントバッファサイズを取得
	public static uint GetTrackEventCapacitySize( ushort trackIdx ) {
		// Tracks come in fixed bands: 0–3 and 20–31 get EVENT_NOTE_MAX_NUM (512), 4–7 get 100,
		// 16–19 get 16, and 8–15 get 0. A return of 0 makes TrackData.Load refuse the track, so
		// the parser reads track 9's events and drops them.
		switch(trackIdx)
		{
			// NOTE
		case  0: case  1: case  2: case  3:
			return EVENT_NOTE_MAX_NUM;
			// OPTION Long
		case  4: case  5: case  6: case  7:
			return EVENT_OPTION_L_MAX_NUM;
			// SOUND
		case  8: case  9: case 10: case 11:
		case 12: case 13: case 14: case 15:
			return 0;
			// OPTION Short
		case 16: case 17: case 18: case 19:
			return EVENT_OPTION_S_MAX_NUM;
			// EFFECT ( RPN )
		case 20: case 21: case 22: case 23:
		case 24: case 25: case 26: case 27:
		case 28: case 29: case 30: case 31:
			return EVENT_NOTE_MAX_NUM;
		}
		// Any index past the bands, such as 32 or higher, also yields 0 and so counts as a track
		// with no storage.
		return 0;
	}

	//--------------------------------------------------------------
	public enum EVENT_TYPE {
		/// <summary>
		/// The loader sets Default, Volume and Tempo through EventData.LoadDefault, LoadVolume and
		/// LoadTempo.
		/// </summary>
		Any = 0,
		Default = 1,
		Volume  = 2,
		Tempo  = 3,
	}
};

}
