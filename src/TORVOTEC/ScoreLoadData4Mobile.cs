/*
 * Holds one parsed score in a single shared instance: a header, 1024 instrument slots and 32 track
 * slots, each track with a fixed-size event array. Create resets that instance's name and path and
 * returns it, so each parse overwrites the previous result. The static Load methods fill it.
 * TrackData.Load prepares a track. The EventData loaders take a pooled event object, set its tick
 * and type, and append it to a track through __AddEvent. Instrument and track objects and their
 * arrays are created on first use and reused afterwards.
 */
using System;
using System.IO;

namespace TORVOTEC
{
	//------------------------------------------------------------------
	/*
	 *	ScoreLoadDataクラス : ポインタでC++に合わせられないのでここから配列のアクセスサポート
	 */
	public sealed class ScoreLoadData4Mobile {
		//---------------------------------------
		private ScoreLoadData4Mobile() {
			// Arrays are sized once here, and their elements stay null until a Load call creates
			// them, so slots past what a parse loaded can be null.
			Header = new HeaderData();
			Instruments = new InstrumentData[ScoreDefine4Mobile.AUDIO_MAX_NUM];
			Tracks      = new TrackData[ScoreDefine4Mobile.TRACK_MAX_NUM];
		}
		//---------------------------------------
		public string Name { get; private set; }
		public int    PathType { get; private set; }
		public string SubPath { get; private set; }
		public string Path { get; private set; }
		//---------------------------------------
		public HeaderData      Header { get; private set; }
		public InstrumentData[] Instruments { get; private set; }
		public TrackData[]  Tracks { get; private set; }

		//---------------------------------------
		static ScoreLoadData4Mobile inst = new ScoreLoadData4Mobile();

		//---------------------------------------
		public static ScoreLoadData4Mobile Create(string name,int pathType,string subPath)
		{
			inst.Name = name;
			inst.PathType = pathType;
			// A null or empty subPath leaves SubPath and Path as empty strings. Otherwise
			// NFL.MakePath builds Path from pathType and subPath.
			if( subPath != null && subPath.Length > 0 )
			{
				inst.SubPath  = subPath;
				inst.Path = NFL.MakePath( pathType, subPath );
			}
			else
			{
				inst.SubPath = string.Empty;
				inst.Path = string.Empty;
			}
			return inst;
		}

		//===============================================
		public sealed class HeaderData
		{
			public HeaderData() { }
			public float  Tempo      { get; private set; }
			public ushort TPM      { get; private set; }
			public ushort InsCount { get; private set; }
			public uint   StartTick   { get; private set; }
			public uint   EndTick   { get; private set; }
			public uint   Tick      { get; private set; }
			public float  PlayTime      { get; private set; }
			public byte   TrackCnt { get; private set; }
		
			public static void Load( ScoreLoadData4Mobile scoreLoadData, 
				float tempo, ushort tpm, ushort insCnt, uint startTick, uint endTick, uint tick, float playTime, byte trackCnt) 
			{
				scoreLoadData.Header.Tempo      = tempo;
				scoreLoadData.Header.TPM      = tpm;
				scoreLoadData.Header.InsCount = insCnt;
				scoreLoadData.Header.StartTick   = startTick;
				scoreLoadData.Header.EndTick   = endTick;
				scoreLoadData.Header.Tick      = tick;
				scoreLoadData.Header.PlayTime      = playTime;
				scoreLoadData.Header.TrackCnt = trackCnt;
			}
		}
		//===============================================
		public sealed class InstrumentData
		{
			public InstrumentData() { }
			public ushort InsNo      { get; private set; }
			public string  Name { get; private set; }

			public static void Load( ScoreLoadData4Mobile scoreLoadData, ushort idx, ushort insNo, string name )
			{
				// idx is the record's position in the file (0 to InsCount-1), not its InsNo. An
				// idx of 1024 or more throws IndexOutOfRangeException.
				InstrumentData insData = scoreLoadData.Instruments[ idx ];
				if( insData == null ) {
					scoreLoadData.Instruments[ idx ] = new InstrumentData();
					insData = scoreLoadData.Instruments[ idx ];
				}
				insData.InsNo      = insNo;
				insData.Name = name;
			}
		}
		//===============================================
		public sealed class TrackData
		{
			public TrackData() { }
			public byte Idx { get; private set; }

			public EventData[] Events { get; private set; }
			public ushort  EventUsageCount { get; private set; }

			public static bool Load( ScoreLoadData4Mobile scoreLoadData, byte trackIdx )
			{
				if( scoreLoadData.Tracks.Length <= trackIdx ) {
					return false;
				}
				TrackData trackData = scoreLoadData.Tracks[ trackIdx ];
				if( trackData == null ) {
					scoreLoadData.Tracks[ trackIdx ] = new TrackData();
					trackData = scoreLoadData.Tracks[ trackIdx ];
				}
				trackData.Idx  = trackIdx;
				// Resetting the count lets a reused track be refilled from index 0.
				trackData.EventUsageCount = 0;

				// Events is allocated only the first time a track is seen. On later parses the
				// existing array is cleared to null instead, and it keeps its capacity.
				if( trackData.Events == null ) {
					uint eventCapacitySize = ScoreDefine4Mobile.GetTrackEventCapacitySize( trackData.Idx );
					if( eventCapacitySize != 0) {
						trackData.Events = new EventData[ eventCapacitySize ];
					}
					else {
						// A zero-capacity track (8–15) never gets an array and always reports
						// false, and the parser then skips that track's events.
						return false;
					}
				}
				else {
					for( uint eventIdx = 0; eventIdx < trackData.Events.Length; ++eventIdx ) {
						trackData.Events[eventIdx] = null;
					}
				}
				return true;
			}

			/// <summary>
			/// Appends at EventUsageCount. With capacity 16 (tracks 16–19), the 17th event finds
			/// EventUsageCount 16 equal to Events.Length 16 and throws with overflow = 17, limit
			/// count = 16.
			/// </summary>
			public void __AddEvent( EventData eventData )
			{
				if( Events == null ) {
					// note用イベント領域が確保されていない場合は0ならスルー
					if( ScoreDefine4Mobile.GetTrackEventCapacitySize( Idx ) == 0 ) {
						return;
					}
					// 上限突破未定義なのでエラー
					throw new Exception( string.Format("ERROR: note count overflow = {0}, limit count = {1}, trackIdx = {2}",
						( EventUsageCount + 1 ), 0, Idx ) );
				}
				if(  Events.Length <= EventUsageCount ) {
					throw new Exception( string.Format("ERROR: note count overflow = {0}, limit count = {1}, trackIdx = {2}",
						( EventUsageCount + 1 ), Events.Length, Idx ) );
				}
				Events[ EventUsageCount ] = eventData;
				++EventUsageCount;
			}
		}
		//===============================================
		public sealed class EventData
		{
				private EventData() { }
				/// <summary>
				/// Pool of event objects shared by all parses and indexed by the parser's running
				/// event index, so each parse hands out the same object again for the same index.
				/// </summary>
				private static EventData[] eventBuffer = new EventData[ScoreDefine4Mobile.EVENT_MAX_NUM];

				public uint Tick { get; private set; }
				public void _AccessTick( uint value ) { Tick=value; }

				public ScoreDefine4Mobile.EVENT_TYPE Type { get; private set; }
				public void _AccessType( ScoreDefine4Mobile.EVENT_TYPE value ) { Type=value; }

				public ushort InsNo { get; private set; }
				public void _AccessInsNo( ushort value ) { InsNo=value; }

				public byte Velocity { get; private set; }
				public void _AccessVelocity( byte value ) {  Velocity=value;}

				public byte Pan { get; private set; }
				public void _AccessPan( byte value ) {  Pan=value;}

				public ushort Duration { get; private set; }
				public void _AccessDuration( ushort value ) { Duration=value; }

				public byte Attribute { get; private set; }
				public void _AccessAttribute( byte value ) { Attribute=value; }

				public float Tempo { get; private set; }
				public void _AccessTempo( float value ) { Tempo=value;}

				public byte Volume { get; private set; }
				public void _AccessVolume( byte value ) { Volume=value;}

				public static void LoadDefault( ScoreLoadData4Mobile scoreLoadData, byte trackIdx, 
					ushort idx, uint tick, ushort insNo, byte vel, byte pan, ushort duration, byte attribute ) 
				{
					// Regist sets only Tick and Type. Fields not assigned by the chosen loader
					// keep what the pooled object last held.
					EventData eventData =  Regist( scoreLoadData , trackIdx , idx , tick, ScoreDefine4Mobile.EVENT_TYPE.Default );
					eventData.InsNo     = insNo;
					eventData.Velocity  = vel;
					eventData.Pan       = pan;
					eventData.Duration  = duration;
					eventData.Attribute = attribute;
				}
				public static void LoadTempo( ScoreLoadData4Mobile scoreLoadData, byte trackIdx, 
					ushort idx, uint tick, float tempo ) 
				{
					EventData eventData =  Regist( scoreLoadData , trackIdx , idx , tick, ScoreDefine4Mobile.EVENT_TYPE.Tempo );
					eventData.Tempo = tempo;
				}

				public static void LoadVolume( ScoreLoadData4Mobile scoreLoadData, byte trackIdx, 
					ushort idx, uint tick, byte volume )
				{
					EventData eventData =  Regist( scoreLoadData , trackIdx , idx , tick, ScoreDefine4Mobile.EVENT_TYPE.Volume );
					eventData.Volume = volume;
				}

				/// <summary>
				/// idx must be below EVENT_MAX_NUM (6000), or the pool lookup throws.
				/// Tracks[trackIdx] is dereferenced without a check, so TrackData.Load must already
				/// have created that track.
				/// </summary>
				private static EventData Regist(ScoreLoadData4Mobile scoreLoadData, byte trackIdx ,ushort idx, uint tick, ScoreDefine4Mobile.EVENT_TYPE type)
				{
					if( eventBuffer[ idx ] == null ) {
						eventBuffer[ idx ] = new EventData();
					}
					eventBuffer[ idx ].Tick = tick;
					eventBuffer[ idx ].Type = type;

					// The pool slot is filled before __AddEvent runs, so the slot is updated even
					// when the track then throws on overflow.
					scoreLoadData.Tracks[ trackIdx ].__AddEvent( eventBuffer[ idx ] );

					return eventBuffer[ idx ];
				}

		};
	}

}
