/*
 * Abstract base for a loaded score that owns fixed-capacity pools and arrays for events and
 * sounds, built once in the constructor and refilled by each Open. Open copies the header, opens a
 * sound for each named instrument, and loads every track's events into the shared Events list and
 * a per-track list. It then sorts Events by tick, track and event index, and stores each event's
 * position in SortIdx. Reset and Update forward to the live events or sounds. Close empties
 * everything so Open can run again. Subclasses create the concrete objects through the OnAlloc
 * methods and hook each phase through the abstract On methods.
 */
using System;
using System.IO;

namespace TORVOTEC
{
	public abstract class ScoreBase
	{
		// sound
		private FixedPool<ScoreSoundBase>	SoundBuffer;





		public ScoreBase()
		{
			// event
			{
				// The note pool takes 2048 slots and the other pool takes the remaining 6000 -
				// 2048 = 3952, so the two together match the 6000 slots of Events.
				int NoteEventCapacitySize = 2048;	// N.B.

				NoteEventPool = new FixedPool<ScoreEventBase>(NoteEventCapacitySize, NoteEventCapacitySize,
																(FixedPool<ScoreEventBase> p) => { return OnAllocNoteEvent(); } );
																
				int EtcEventCapacitySize = 6000 - NoteEventCapacitySize;
				EtcEventPool = new FixedPool<ScoreEventBase>(EtcEventCapacitySize, EtcEventCapacitySize,
																(FixedPool<ScoreEventBase> p) => { return OnAllocEtcEvent(); } );

				Events = new FixedArray<ScoreEventBase>(6000);

				// A track whose capacity is 0 keeps a null entry here, and LoadEvent drops that
				// track's events.
				TrackEvents = new FixedArray<ScoreEventBase>[32];
				for (uint i=0; i<32; ++i)
				{
					int cap = (int)ScoreDefine4Mobile.GetTrackEventCapacitySize( (ushort)i );
					if (cap != 0) {
						TrackEvents[i] = new FixedArray<ScoreEventBase>(cap);
					}
				}
			}

			// sound
			{
				Sounds = new ScoreSoundBase[1024];
				SoundBuffer = new FixedPool<ScoreSoundBase>(1024, 1024,
															(FixedPool<ScoreSoundBase> p) => { return OnAllocSound(); } );
			}

			// etc
			{
				BPM = 4;
				TPM = 192;
				TPB = 48;
				Tempo = 120.0f;
				// TPM is a uint, so TPM/2 is integer division. With 192 and tempo 120 this gives
				// 96 * 1.0 = 96, the same formula SetTempo uses.
				TPS = (TPM/2) * (Tempo/120.0f);
				StartTick = 0;
				EndTick = 0;
				PlayTimeSec = 0.0f;
				TrackCnt = 0;
			}
		}





		// Header
		public int PathType { get; private set; }
		public string SubPath { get; private set; }
		public string SubDirPath { get; private set; }
		public string Path { get; private set; }
		public string DirPath { get; private set; }
		public string FileName { get; private set; }
		public string Name { get; private set; }

		// event
		public FixedPool<ScoreEventBase> NoteEventPool { get; private set; }
		public FixedPool<ScoreEventBase> EtcEventPool { get; private set; }
		public FixedArray<ScoreEventBase>	Events { get; private set; }
		public FixedArray<ScoreEventBase>[] TrackEvents { get; private set; }

		// sound
		public ScoreSoundBase[] Sounds { get; private set; }
		public int SoundOpenCount { get; private set; }

		// etc
		public float Tempo { get; private set; }
		public float TPS { get; private set; }
		public uint TPM { get; private set; }
		public uint TPB { get; private set; }
		public uint BPM { get; private set; }
		public uint TrackCnt { get; private set; }
		public uint StartTick { get; private set; }
		public uint EndTick { get; private set; }
		public float PlayTimeSec { get; private set; }





		public void	Open(ScoreLoadData4Mobile	scoreLoadData)
		{
			// Header
			{
				PathType = scoreLoadData.PathType;
				SubPath = scoreLoadData.SubPath;
				if (string.IsNullOrEmpty(SubPath))
				{
					SubDirPath = string.Empty;
					Path = string.Empty;
					DirPath = string.Empty;
					FileName = string.Empty;
				}
				else
				{
					// GetDirectoryName drops the file part and a '/' is appended, so a SubPath of
					// "a/b.dat" gives "a/".
					SubDirPath = System.IO.Path.GetDirectoryName(SubPath)+'/';

					Path = scoreLoadData.Path;
					DirPath = System.IO.Path.GetDirectoryName(Path)+'/';
					FileName = System.IO.Path.GetFileName(SubPath);
				}
				Name = scoreLoadData.Name;
			}

			// etc
			{
				TPM = scoreLoadData.Header.TPM;
				// BPM keeps the constructor's 4, so a TPM of 192 gives 48, with integer division.
				TPB = (TPM / BPM);
				StartTick = scoreLoadData.Header.StartTick;
				EndTick = scoreLoadData.Header.EndTick;
				PlayTimeSec = scoreLoadData.Header.PlayTime;
				TrackCnt = scoreLoadData.Header.TrackCnt;
				// This must follow the TPM assignment, because SetTempo derives TPS from the
				// current TPM.
				SetTempo(scoreLoadData.Header.Tempo);	// tempoを設定して
			}

			// sound
			{
				SoundOpenCount = 0;
				// Instruments with a null Name are skipped. InsNo indexes the 1024-slot Sounds
				// array.
				for (uint i=0; i<scoreLoadData.Header.InsCount; ++i)
				{
					ScoreLoadData4Mobile.InstrumentData	ins = scoreLoadData.Instruments[i];
					if (ins.Name == null) continue;
					OpenSound(ins.InsNo, ins.Name);
				}
			}

			// event
			{
				// All 32 track entries are read, so Tracks must hold 32 elements.
				for (uint i=0; i<32; ++i)
				{
					ScoreLoadData4Mobile.TrackData	track = scoreLoadData.Tracks[i];
					for (uint j=track.EventUsageCount, k=0; k<j; ++k) {
						ScoreLoadData4Mobile.EventData evData = track.Events[(int)k];
						LoadEvent(i, evData);
					}
				}

				// Ties on tick fall back to track index and then to the event's position in its
				// track. This gives a fixed order for events sharing a tick.
				Events.Sort((ScoreEventBase x, ScoreEventBase y) => {
					int r = x.Tick.CompareTo( y.Tick );
					if (r == 0) {
						r = x.TrackIdx.CompareTo( y.TrackIdx );
						if (r == 0) {
							return x.EventIdx.CompareTo( y.EventIdx );
						}
					}
					return r;
				});

				// SortIdx becomes the event's index in the sorted Events, the kind of index
				// FindEvent takes as curEventIdx.
				for (uint i=0; i<Events.Count; ++i) {
					Events[(int)i].SortIdx = i;
				}
			}

			// c++のコールバックと同じ「すべてのトラック、音のデータの読み込みが終わった時点」で呼ぶ
			OnOpen(scoreLoadData);
		}





		protected abstract void	OnOpen(ScoreLoadData4Mobile	scoreLoadData);

		public void	Reset()
		{
			// Events are reset first, then each occupied sound slot, then the subclass hook.
			for (int i=0, cnt=Events.Count; i<cnt; ++i)
			{
				ScoreEventBase	ev3	= Events[i];
				ev3.Reset(this);
			}

			for (uint i=0; i<1024; ++i)
			{
				ScoreSoundBase	snd	= Sounds[i];
				if (snd != null) {
					snd.Reset(this);
				}
			}

			OnReset();
		}

		protected abstract void	OnReset();

		public void	Close()
		{
			// Each event's Close runs before the pools are cleared, while RawData is still bound.
			for (uint i=0; i<Events.Count; ++i)
			{
				ScoreEventBase	ev3	= Events[(int)i];
				ev3.Close(this);
			}
			Events.Clear();
			NoteEventPool.Clear();
			EtcEventPool.Clear();
			for (uint i=0; i<TrackEvents.Length; ++i) {
				if (TrackEvents[i] != null) {
					TrackEvents[i].Clear();	// アクセスできなくするのでnullではなくclearで。
				}
			}

			for (uint i=0; i<1024; ++i)
			{
				// Emptied slots become null so a later Open can call OpenSound on the same
				// instrument numbers without hitting the duplicate check.
				ScoreSoundBase	snd	= Sounds[i];
				if (snd != null)
				{
					snd.Close(this);
					Sounds[i] = null;
				}
			}
			SoundBuffer.Clear();

			OnClose();
		}

		protected abstract void	OnClose();

		public void	Update(long currentTimeMs)
		{
			// 情報
			for (uint i=0; i<1024; ++i)
			{
				// Only sounds receive the time here. Events are left to the subclass's OnUpdate.
				ScoreSoundBase	snd	= Sounds[i];
				if (snd != null) {
					snd.Update( currentTimeMs );
				}
			}

			OnUpdate(currentTimeMs);
		}

		protected abstract void	OnUpdate(long currentTimeMs);





		// Header
		public void	SetTempo(float	tempo)
		{
			// TPS is recomputed from the current TPM, so with TPM 192 a tempo of 150 gives 96 *
			// 1.25 = 120.
			Tempo = tempo;

			// 更新
			TPS = (this.TPM /2) * (Tempo / 120.0f);
		}





		// event
		public void	LoadEvent(uint			trackIdx,
								ScoreLoadData4Mobile.EventData	eventRawData)
		{
			// Events for a track with no per-track array are ignored without error.
			if (TrackEvents[trackIdx] == null) return;

			int		eventIdx	= Events.Count;	// 新規時最後にアクセスできなくするので先に取っておく
			ScoreEventBase	ev;
			// Tracks 0 to 3 draw from the note pool, and every higher track draws from the other
			// pool.
			if (4 > trackIdx)
			{
				ev	= NoteEventPool.Alloc();
			}else{
				ev	= EtcEventPool.Alloc();
			}

			Events.Add(ev);
			// The index passed is the event's position within its own track, which is the Count
			// before it is added.
			if ( ! ev.Open(this, trackIdx, (uint)TrackEvents[trackIdx].Count, eventRawData) )
			{
				// 元に戻す
				Events.RemoveAt(eventIdx);
				// The event was already removed from Events and never reaches TrackEvents, so a
				// failed load leaves neither list with an unopened entry.
				throw new Exception( string.Format("ERROR: Load Failed. Track({0}) Event({1})", trackIdx, eventIdx) );
			}
			TrackEvents[trackIdx].Add(ev);
		}

		public ScoreEventBase	FindEvent(uint	curEventIdx,
											uint			trackIdx,
											uint			tick)
		{
			// The scan is linear and starts after curEventIdx. Because Events is sorted by tick,
			// it stops as soon as a later tick appears. For example, looking for tick 480 on track
			// 2, it skips earlier ticks and returns the first tick-480 event on track 2, or null
			// once it reaches tick 481.
			for (uint i=(curEventIdx+1); i<Events.Count; ++i)
			{
				ScoreEventBase ev =	Events[(int)i];
				if (ev == null) return null;	// 見つからなかった
				
				if (tick < ev.Tick) return null; // 見つからなかった

				if (tick > ev.Tick) continue;
				if (trackIdx != ev.TrackIdx) continue;

				return ev;
			}

			return null;
		}





		// sound
		public void	OpenSound(uint	insNo,
								string	filename)
		{
			// Each instrument number may be opened only once per Open/Close cycle.
			if (Sounds[insNo] != null) {
				throw new Exception(string.Format("ERROR: already In Sound({0}) File({1}) Old File({2})", insNo, filename, Sounds[insNo].SoundName));
			}

			ScoreSoundBase	snd	= SoundBuffer.Alloc();
			if ( ! snd.Open(this, insNo, filename, false, false) ) {
				throw new Exception(string.Format("ERROR: Load Failed. Sound({0}) File({1})", insNo, filename));
			}

			Sounds[insNo]	= snd;
			// This counts only sounds that opened successfully.
			SoundOpenCount += 1;
		}

		public ScoreSoundBase	GetSound(uint	insNo)
		{
			// Numbers of 1024 or more throw, while an empty slot in range returns null.
			if (insNo >= 1024) {
				throw new Exception(string.Format("ERROR: Invalid Sound({0})", insNo));
			}

			ScoreSoundBase	snd	= Sounds[insNo];
			if (snd == null) return null; // 入ってない判定

			return snd;
		}

		public ScoreSoundBase[]	GetSoundArray()
		{
			// The live array is returned, so callers see slots change on Open and Close.
			return Sounds;
		}

		protected abstract ScoreEventBase OnAllocNoteEvent();
		protected abstract ScoreEventBase OnAllocEtcEvent();
		protected abstract ScoreSoundBase OnAllocSound();
	}
}
