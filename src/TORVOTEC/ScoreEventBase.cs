/*
 * Wraps one raw event record and exposes its fields as properties that read from and write through
 * to that record. Float views map the 0–127 byte ranges onto 0–1, or onto -1 to 1 for pan. Open
 * binds the record plus the event's track and per-track index before the subclass hook runs. Close
 * calls the hook and then unbinds the record.
 */
using System;



namespace TORVOTEC
{
	public abstract class ScoreEventBase
	{
		public ScoreLoadData4Mobile.EventData	RawData { get; private set; }
		public uint				TrackIdx { get; private set; }
		public uint				EventIdx { get; private set; }
		/// <summary>
		/// ScoreBase.Open sets this after sorting, to the event's index in its Events list.
		/// </summary>
		public uint				SortIdx { get; set; }// ReadOnlyのところもsetしない。今の所パフォーマンスのため。

		// RawData参照用アクセッサ
		public uint		Tick				{ get { return RawData.Tick; }				set { RawData._AccessTick(value); }				}
		public ScoreDefine4Mobile.EVENT_TYPE Type { get { return RawData.Type; } set { RawData._AccessType(value); } }
		public ushort	InsNo				{ get { return RawData.InsNo; }				set { RawData._AccessInsNo(value); }				}
		public byte		Velocity			{ get { return RawData.Velocity; }			set { RawData._AccessVelocity(value); }				}
		public float	Velocityf			
		{
			// 127 maps to 1.0 and 64 to about 0.504. The setter truncates, so 0.5 stores 63.
			get { return RawData.Velocity / 127.0f; }
			set { RawData._AccessVelocity( (byte)(value*127.0f) ); }
		}
		public float	VelocityfVelocityf
		{
			// The value is squared, so a velocity of 64 gives about 0.254.
			get { float v = Velocityf; return v*v; }
		}
		public byte     Pan					{ get { return RawData.Pan; }			    set { RawData._AccessPan(value); }					}
		public float    Panf
		{
			get
			{
				// 64 is centre and maps to 0. 127 maps to 1.0 and 0 maps to -1.0. 96 gives 32/63,
				// about 0.508.
				byte pan = Pan;
				if (64 < pan) {
					return (float)(pan-64) / (127.0f-64);
				}else{
					return (float)(pan-64) / (64-0);
				}
			}
			set
			{
				// 0.0 stores 64, -1.0 stores 0, and 0.5 stores 94 after truncating 94.5.
				if (0.0 < value) {
					RawData._AccessPan ( (byte)(value*(127-64) + 63.0f) );
				}else{
					RawData._AccessPan ( (byte)(value*(64-0) + 64.0f) );
				}
			}
		}
		public ushort	Duration			{ get { return RawData.Duration; }			set { RawData._AccessDuration(value); }			}
		public byte		Attribute			{ get { return RawData.Attribute; }			set { RawData._AccessAttribute(value); }		}
		public float	Tempo				{ get { return RawData.Tempo; }				set { RawData._AccessTempo(value); }			}
		public byte		Volume				{ get { return RawData.Volume; }			set { RawData._AccessVolume(value); }			}
		public float	Volumef
		{
			get { return RawData.Volume / 127.0f; }
			set { RawData._AccessVolume( (byte)(value*127.0f) ); }
		}
		public float	VolumefVolumef
		{
			get { float v = Volumef; return v*v; }
		}



		// UTILITY
		public bool	IsLongNote		{ get { return (Duration > 6) ? true : false; } }
		/// <summary>
		/// The end tick is inclusive: tick 100 with duration 12 ends at 111.
		/// </summary>
		public uint	EndTick			{ get { return Tick + (Duration-1u); } }
		
		


		//--------------------------------------------------
		// 必須メソッド
		//--------------------------------------------------
		public bool	Open(ScoreBase				score,
						uint							trackIdx,
						uint							eventIdx,
						ScoreLoadData4Mobile.EventData	eventRawData)
		{
			// The fields are set before OnOpen so the subclass hook can already use the accessors.
			// A false result makes ScoreBase.LoadEvent throw.
			RawData = eventRawData;
			TrackIdx = trackIdx;
			EventIdx = eventIdx;

			return OnOpen(score, trackIdx, eventIdx, eventRawData);
		}

		public void	Reset(ScoreBase	score)
		{
			OnReset(score);
		}

		public void	Close(ScoreBase	score)
		{
			OnClose(score);

			// OnClose runs first while RawData is still available. After this, the RawData-backed
			// accessors throw until the next Open.
			RawData = null; // 念の為、参照を切っておく
		}

		protected abstract bool	OnOpen(ScoreBase				score,
											uint							trackIdx,
											uint							eventIdx,
											ScoreLoadData4Mobile.EventData	eventRawData);

		protected abstract void OnReset(ScoreBase	score);

		protected abstract void OnClose(ScoreBase	score);
	}
}
