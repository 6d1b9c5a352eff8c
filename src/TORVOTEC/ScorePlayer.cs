/*
 * Plays a score against a millisecond timer. ScorePlayerBase moves through Open, then Reset, then
 * the Stop state, and later Close. Each of these steps sets the Wait lock, and the lock is
 * released in Waiting once the derived class's OnWaiting reports the step done. While playing,
 * Update turns elapsed timer milliseconds into ticks using Period, which SetTempo derives from the
 * tempo. UpdateAutoPlayEvents then sends every event whose tick has been reached through
 * PlayEvent, which sounds it, changes track volume or changes the tempo. ScoreTimeSection builds
 * tempo sections from the score's tempo events so ticks and milliseconds convert both ways through
 * a binary search. TrackInfomation holds each track's volume, mute state and last sound.
 */
using System;
using System.Text;

namespace TORVOTEC
{
    // スコア再生の基底クラス
	public abstract class ScorePlayerBase
	{
        /// <summary>
        /// Number of tracks. TrackInfo has exactly this many entries, and every public track method
        /// rejects an index at or above it.
        /// </summary>
        const uint TRACK_NUM = 32;
        /// <summary>
        /// StopSoundAll reads Score.Sounds at every index from 0 up to this count minus one.
        /// </summary>
        const uint INS_NUM = 1024;
        /// <summary>
        /// Instrument number treated as background music: Stop stops this one sound, and PlayEvent
        /// still sounds it during a seek.
        /// </summary>
        const uint BGM_INS_NO = 1;
        /// <summary>
        /// Upper bound that SetTrackVolume clamps volumes to.
        /// </summary>
        const float VELOCITY_MAX = 127.0f;
        /// <summary>
        /// Pan value for which CheckPanning returns without doing anything.
        /// </summary>
        const uint PAN_LIMIT_CENTER = 64;
        /// <summary>
        /// CurTempo holds this value until SetTempo is first called.
        /// </summary>
        const float DEFAULT_TEMPO = 120.0f;

        public ScoreBase Score{ get; protected set; }
		/// <summary>
		/// Last timer reading used by UpdateTimer; the next interval is measured from it.
		/// </summary>
		public long BeforeMsTime { get; protected set; }
		/// <summary>
		/// Milliseconds collected but not yet turned into whole ticks. After each UpdateTimer it is
		/// less than one Period.
		/// </summary>
		public double LeftMsTime { get; protected set; }
		
		/// <summary>
		/// Timer reading taken by ResetMsTime when play starts or resumes.
		/// </summary>
		public long StartMsTime { get; protected set; }
		/// <summary>
		/// While true, the next UpdateTimer computes CurMsTime from CurTick through the tempo map
		/// instead of adding the raw interval, and then clears the flag.
		/// </summary>
		public bool FirstUpdate { get; protected set; }
        /// <summary>
        /// Milliseconds per tick, written only by SetTempo.
        /// </summary>
        public double Period { get; protected set; }
        public float CurTempo { get; protected set; }

        public long CurMsTime { get; protected set; }      // 現在の時間
        public uint CurTick { get; protected set; }       // 数式で算出した正しいCurTick
        public double CurPrecTick { get; protected set; }   // 計算精度を落とさないために右辺値も小数点まで積算している変数
        
		/// <summary>
		/// When true, Default events make no sound, but volume and tempo events and notifications
		/// still run.
		/// </summary>
		public bool DisableKeySounds { get; set; }

        /// <summary>
        /// Signed offset in milliseconds applied to the calibrated time and tick values.
        /// </summary>
        public int Calibration { get; set; }
        /// <summary>
        /// Calibration converted to ticks at the current tempo by UpdateCalibrationTimer, with the
        /// same sign.
        /// </summary>
        public int CalibrationTick { get; protected set; }
        public long CurCalibrationMsTime { get; protected set; }      // キャリブレーションを適用した時間
		public uint CurCalibrationTick { get; protected set; }        // キャリブレーションを適用したTick

        // キャリブレーションを適用したTick
        public uint ApplyCalibrationTick( uint tick )
        {
            // A negative offset larger than the tick clamps to 0 instead of wrapping the unsigned
            // result. For example, with CalibrationTick -30, tick 20 gives 0 and tick 50 gives 20.
            if( ( 0 > CalibrationTick ) && ( -CalibrationTick > tick ) )
            {
                return 0;
            }
            return (uint)(tick + CalibrationTick);
        }

        // キャリブレーションを適用した時間
        public uint ApplyCalibrationMsTime( long msTime )
        {
            // Same clamp in milliseconds: with Calibration -40, msTime 30 gives 0 and msTime 100
            // gives 60.
            if( ( 0 > Calibration ) && ( -Calibration > msTime ) )
            {
                return 0;
            }
            return (uint)(msTime + Calibration);
        }

        /// <summary>
        /// Private so that a derived player must always supply a score.
        /// </summary>
        private ScorePlayerBase()
        {
            // 呼ばれることはない
        }

        /// <summary>
        /// Starts Closed and unlocked. Each of the TRACK_NUM tracks starts not played by the user,
        /// not notified, unmuted, at volume 1.0 and with no last sound.
        /// </summary>
        public ScorePlayerBase( ScoreBase score )
        {
            Wait = false;
            WaitState = WAIT_STATE.Ready;
            State = STATE.Closed;
            Score = score;

            TrackInfo = new TrackInfomation[ TRACK_NUM ];
            for( uint trackIdx = 0; trackIdx < TRACK_NUM; ++trackIdx )
            {
                TrackInfomation info = new TrackInfomation();
                info.TrackIdx = trackIdx;
                info.IsPlayTrack = false;
                info.IsNotify = false;
                info.Volume = 1.0f;
                info.IsMute = false;
                info.LastSound = null;
                info.LastEvent = null;
                TrackInfo[ trackIdx ] = info;
            }

            CurEventIdx = 0;

            // Stays empty until Open fills it from the score's tempo events.
            TimeSection = new ScoreTimeSection();

            uint zero = 0;
            CurTick = CurTick = zero;
            CurMsTime = CurMsTime = 0;
            CurPrecTick = 0;

            CalibrationTick = 0;
            CurCalibrationMsTime = 0;
            CurCalibrationTick = 0;

            // Period and CurTempo change only through SetTempo.
            Period = 1.0D;
            CurTempo = DEFAULT_TEMPO;

            // PlayTrackCnt counts tracks whose IsPlayTrack is set. SetPlayTrack keeps it in step.
            PlayTrackStartNum = 0;
            PlayTrackCnt = 0;
        }

        // ステートを更新中か
		public bool Wait { get; private set; }

        public enum STATE
        {
            // ここで指定する順番はWAIT_STATEに同じものがあれば対応する順番にすること。
            Playing,
            Paused,
            Stop,
            Closed,
        }

        // 待ち状態
        public enum WAIT_STATE
        {
            Ready,
            OpenLock,
            ResetLock,
            CloseLock,
        }
        /// <summary>
        /// Tells Waiting which operation holds the lock, and so which follow-up step to take.
        /// </summary>
        private WAIT_STATE WaitState;

        // クローズ後に開き直すスコア
        private ScoreLoadData4Mobile scoreLoadDataSave;

        // ＜システム関連＞

        // ステート
        public STATE State { get; protected set; }

        // 再生/自動再生するトラックの管理番号
		public uint PlayTrackStartNum{ get; protected set; } // スタート番号
		public uint PlayTrackCnt{ get; protected set; }      // 番号数

        // ＜監視系データ＞
        public TrackInfomation[] TrackInfo { get; protected set; }

        // 現在のイベントID
        public uint CurEventIdx { get; protected set; }

        // 時間セクションクラス
        public ScoreTimeSection TimeSection { get; protected set; }

//  --------------------- 各タイミング ------------------------------START

        // WAIT_STATE.Ready
        //   ▼
        // WAIT_STATE.OpenLock開始
        //   ▼
        // OnOpen
        //   ▼
        // WAIT_STATE.ResetLock開始
        //   ▼
        // OnReset
        //   ▼
        // State.Stop
        //   ▼
        // 演奏開始
        //   ▼
        // Pause
        //   ▼
        // Resume
        //   ▼
        // 演奏停止( ループしていたら演奏開始と繰り返し)
        //   ▼
        // WAIT_STATE.CloseLock開始
        //   ▼
        // OnClose
        //   ▼
        // State.Close
        // WAIT_STATE.Ready
        //
        // ▲以上中断は無い。
        //
        // WaitStateとStateの順番が逆の為、注意

        // 楽曲/効果音のオープン
        public void Open( ScoreLoadData4Mobile scoreLoadData )
        {
            // Calling Open on a player that is not Closed saves the data and closes first. The
            // Waiting call that finishes the close then opens the saved data.
            if( Wait )
            {
                throw new Exception( string.Format( "ERROR: scorePlayer is lock. WS:{0}, S:{1}", WaitState, State ) );
            }
            if( State != STATE.Closed )
            {
                scoreLoadDataSave = scoreLoadData;
                Close();
                return;
            }

            // WAIT_STATE.OpenLock開始
            Wait = true;

            // The score is opened before TimeSection because TimeSection.Open reads the score's
            // TPB, tempo, events and EndTick.
            WaitState = WAIT_STATE.OpenLock;
            
            Score.Open(scoreLoadData);
            
            TimeSection.Open( Score );

            OnOpen(scoreLoadData);   // 派生クラスで別スレッド化する場合は必要な処理を追加して実装する。

            // If OnWaiting already reports done, the OpenLock branch of Waiting runs Reset
            // straight away. Otherwise the caller must keep calling Waiting.
            Waiting();
        }

        // 楽曲/効果音のリセット
        public void Reset()
        {
            if( Wait )
            {
                throw new Exception( string.Format( "ERROR: scorePlayer is lock. WS:{0}, S:{1}", WaitState, State ) );
            }

            // WAIT_STATE.ResetLock開始
            Wait = true;

            WaitState = WAIT_STATE.ResetLock;

            // Volume, mute, last sound and last event are reset for each track, but the
            // IsPlayTrack and IsNotify settings are kept.
            Score.Reset();

            for( uint i = 0; i < TRACK_NUM; i++ )
            {
                TrackInfomation info = TrackInfo[ i ];
                info.Volume = 1.0f;
                info.IsMute = false;
                info.LastSound = null;
                info.LastEvent = null;
            }
            // Sends auto-play dispatch back to the first event.
            CurEventIdx = 0;

            OnReset();

            ScoreTimer.ResetStartupTime();

            Waiting();
        }

        // 楽曲/効果音のクローズ
        public void Close()
        {
            if( Wait )
            {
                throw new Exception( string.Format( "ERROR: scorePlayer is lock. WS:{0}, S:{1}", WaitState, State ) );
            }

            // Closing an already closed player does nothing and does not throw.
            if( State == STATE.Closed )
            {
                return;
            }

            // Stop throws when State is already Stop, so it is only called from Playing, Paused or
            // any other state that is not Stop. It stops the BGM sound and runs OnStop before the
            // close lock.
            if( State != STATE.Stop )
            {
                Stop();
            }

            // WAIT_STATE.CloseLock開始
            Wait = true;

            WaitState = WAIT_STATE.CloseLock;

            OnClose();  // 別スレッドで実行する場合は機能追加する

            // Clearing the sections means the next Open rebuilds the tempo map from scratch.
            TimeSection.Close();
            Score.Close();

            Waiting();
        }

        // 「楽曲/効果音生成」などのWAIT_STATEが変化するタイミングのロック解除とstate変化をこの関数で行う。
        public bool Waiting()
        {
            // Returns true while the lock is still held. With no lock pending it does nothing and
            // returns false.
            if( Wait )
            {
                // 準備ができるまで待つ
                Wait = OnWaiting(WaitState);
                if(Wait == false)
                {
                    switch(WaitState)
                    {
                        // Wait is already false here, so Reset may set a new lock. The value
                        // returned then reflects the reset's own progress.
                        case WAIT_STATE.OpenLock:
                            WaitState = WAIT_STATE.Ready;
                            Reset();

                            break;

                        case WAIT_STATE.ResetLock:
                            WaitState = WAIT_STATE.Ready;
                            // State becomes Stop only after the reset finishes. Open, then Reset,
                            // then this branch is the way a player becomes ready to play.
                            State = STATE.Stop;

                            break;

                        case WAIT_STATE.CloseLock:
                            WaitState = WAIT_STATE.Ready;
                            State = STATE.Closed;

                            if( scoreLoadDataSave != null )
                            {
                                var scoreLoadData = scoreLoadDataSave;
                                // The saved data is cleared before reopening so that a later close
                                // does not open it again.
                                scoreLoadDataSave = null;

                                Open( scoreLoadData );
                            }

                            break;
                    }
                }
            }

            return Wait;
        }

        // 演奏を開始（最初の再生 or 停止から）
        public void Play( uint tick )
        {
            if( Wait )
            {
                throw new Exception( string.Format( "ERROR: scorePlayer is lock. WS:{0}, S:{1}", WaitState, State ) );
            }
            // Only Playing is rejected. Play is accepted from any other state while unlocked.
            if( State == STATE.Playing )
            {
                throw new Exception( string.Format( "ERROR: already playing" ) );
            }

            State = STATE.Playing;

            // Set so that the first UpdateTimer after starting derives CurMsTime from CurTick
            // through the tempo map.
            FirstUpdate = true;
            ResetMsTime();

            if(tick == 0)
            {
                // Starting from zero resets the tick and time counters but leaves Period at the
                // tempo set before.
                CurTick = 0;
                CurMsTime = 0;
                UpdateCalibrationTimer();
            }
            else
            {
                // When seeking, the tempo comes from the section that contains the tick, because
                // tempo events are skipped during a seek. UpdateTimer then computes CurMsTime from
                // the tempo map. For example, tick 960 at 120 bpm with TPB 480 gives 1000 ms.
                // UpdateAutoPlayEvents(true) then replays everything up to that tick, sounding
                // only the BGM.
                CurTick = tick;
                CurPrecTick = tick;
                SetTempo( TimeSection.SearchTimeSectionFromTick( tick ).Tempo );

                UpdateTimer();

                UpdateAutoPlayEvents( true );
            }

            OnPlay(tick);

            // update呼ばないとサウンドのupdateが呼ばれない等不便が起こり得るので呼び出しておく
            Update(true);
        }

        // 演奏を終了
        public void Stop()
        {
            if (Wait)
            {
                throw new Exception("ERROR: scorePlayer is lock. WS:" + WaitState + ", S:" + State);
            }
            if (State == STATE.Stop)
            {
                throw new Exception("ERROR: already stop");
            }

            // State is set before the BGM is stopped. Other sounds keep going unless a derived
            // class stops them, for example with StopSoundAll.
            State = STATE.Stop;

            // 楽曲停止
            ScoreSoundBase sound = Score.GetSound(BGM_INS_NO);
            if (sound != null)
            {
                sound.Stop();
            }

            OnStop();
        }

        // 演奏を一時停止
        public void Pause()
        {
            if (Wait)
            {
                throw new Exception("ERROR: scorePlayer is lock. WS:" + WaitState + ", S:" + State);
            }
            if (State != STATE.Playing)
            {
                throw new Exception("ERROR: not playing");
            }

            State = STATE.Paused;

            // 楽曲一時停止
            LLAudio.PauseAll(true);

            OnPause();
        }

        // 演奏を再開
        public void Resume()
        {
            if (Wait)
            {
                throw new Exception("ERROR: scorePlayer is lock. WS:" + WaitState + ", S:" + State);
            }
            if (State != STATE.Paused)
            {
                throw new Exception("ERROR: not paused");
            }

            State = STATE.Playing;

            // Resets the timer base so the time spent paused does not turn into ticks. CurMsTime
            // is computed again from CurTick on the next update.
            RestoreMsTime();

            // 楽曲一時停止解除
            LLAudio.PauseAll(false);

            OnResume();
        }

        // 演奏を更新
        public void Update(bool mainLoop)
        {
            if (Wait)
            {
                throw new Exception("ERROR: scorePlayer is lock. WS:" + WaitState + ", S:" + State);
            }

            // Time and events move forward only while Playing. OnUpdate runs in every unlocked
            // state.
            if (State == STATE.Playing)
            {
                UpdateTimer();
                Score.Update(CurMsTime);
                UpdateAutoPlayEvents(false);
            }

            OnUpdate(mainLoop);
        }

        // テンポを反映
        public void SetTempo( float tempo )
        {
            // Milliseconds per tick equal 60000 divided by beats per minute times ticks per beat.
            // For example, tempo 150 with TPB 480 gives 60000 / 72000, about 0.833 ms.
            Period = 60000.0 / ((double)tempo * Score.TPB);
            CurTempo = tempo;
        }

        void ResetMsTime()
        {
            StartMsTime = BeforeMsTime = ScoreTimer.GetMsTime();
            // Drops any leftover fraction of a tick.
            LeftMsTime = 0.0f;
        }

        public void RestoreMsTime()
        {
            ResetMsTime();

            CurPrecTick = CurTick;
            FirstUpdate = true;
        }

        /// <summary>
        /// Moves CurTick forward by the whole ticks that fit in the collected milliseconds, keeps
        /// the remainder, and then updates CurMsTime and the calibrated values.
        /// </summary>
        void UpdateTimer()
        {
            long currentMsTime = ScoreTimer.GetMsTime();

            // 逆転が起こった場合は補正する
            if( currentMsTime < BeforeMsTime )
            {
                // 大きすぎる逆転はそのまま基準時間を合わせ、微量な逆転は入れ替えて扱う
                if( BeforeMsTime - currentMsTime > 1000 )
                {
                    // A backward jump of more than 1000 ms only moves the base to the new reading.
                    BeforeMsTime = currentMsTime;
                }
                else
                {
                    // A small backward jump swaps the two readings, so the pair passed on is in
                    // increasing order. For example, a base of 1005 and a reading of 1000 are used
                    // as base 1000 and reading 1005.
                    long time = BeforeMsTime;
                    BeforeMsTime = currentMsTime;
                    currentMsTime = time;
                }
            }
            long timeInterval = ScoreTimer.GetTimeIntervalue( currentMsTime, BeforeMsTime );
            // The fraction carried between calls keeps ticks from being lost to rounding.
            LeftMsTime += timeInterval;
            BeforeMsTime = currentMsTime;

            if( LeftMsTime > 0 )
            {
                double period = Period;     // 1Tickの時間
                // For example, with Period 0.833 and LeftMsTime 10, this gives 12 ticks and about
                // 0.0004 ms left over.
                long timeDis = (long)(LeftMsTime / period);     // 消化できるTick
                CurTick += (uint)timeDis;   // Tickに変換して加算
                LeftMsTime -= timeDis * period;     // 使用した分を消費
            }

            // Whole ticks plus the fraction still held. For example, LeftMsTime 0.5 with Period
            // 1.0 gives CurTick + 0.5.
            CurPrecTick = CurTick + LeftMsTime / Period;

            if (FirstUpdate)
            {
                // 計算してから代入
                CurMsTime = TimeSection.CalcTickToTime(CurTick);
                // 更新ストップ
                FirstUpdate = false;
            }
            else
            {
                // 個別更新
                CurMsTime += timeInterval;
            }

            // キャリブレーションも反映
            UpdateCalibrationTimer();
        }

        // キャリブレーションの反映(TICK時間に対して)
        void UpdateCalibrationTimer()
        {
            // Called on every timer update, so CalibrationTick follows tempo changes. The
            // conversion uses only the current tempo, not the tempo map.
            if (Calibration != 0)
            {
                uint intCalibration = (uint)((0 > Calibration) ? -Calibration : Calibration);

                // For example, Calibration -50 at tempo 120 with TPB 480 gives 48 ticks, which is
                // then made negative: -48.
                CalibrationTick = (int)ScoreTimeSection.CalcTimeToTick(intCalibration, CurTempo, Score.TPB);
                if (0 > Calibration)
                {
                    CalibrationTick = -CalibrationTick;
                }

                // If a negative offset reaches back before the start of playback, both calibrated
                // values are held at 0.
                if ((0 <= Calibration) || ((-Calibration) < CurMsTime))
                {
                    CurCalibrationMsTime = (CurMsTime + Calibration);
                    CurCalibrationTick = (uint)(CurTick + CalibrationTick);
                }
                else
                {
                    CurCalibrationMsTime = 0;
                    CurCalibrationTick = 0;
                }
            }
            else
            {
                // With no calibration, the calibrated values simply copy the current time and
                // tick.
                CalibrationTick = 0;
                CurCalibrationMsTime = CurMsTime;
                CurCalibrationTick = CurTick;
            }
        }

        // 自動演奏イベントの処理
        void UpdateAutoPlayEvents(bool seek)
        {
            // Sends every event from CurEventIdx on whose tick has been reached. It stops at the
            // first event later than CurTick, so it relies on Score.Events being in tick order.
            ScoreEventBase ev = null;
            for (;;)
            {
                if (CurEventIdx >= Score.Events.Count)
                {
                    break;
                }

                ev = Score.Events[(int)CurEventIdx];
                if (ev == null)
                {
                    // A null entry inside the list counts as a broken score.
                    throw new Exception(string.Format("ERROR: bad event idx = {0}", CurEventIdx));
                }

                // イベントの発生時間になってない場合はここで再生を止めておく。
                if(ev.Tick > CurTick)
                {
                    break;
                }

                // ユーザー操作トラックの場合、自動演奏はしない。
                if(ev.Type == ScoreDefine4Mobile.EVENT_TYPE.Default)
                {
                    // Default events on tracks the user plays are passed over without sounding, so
                    // the user's input can sound them.
                    if(IsPlayTrack(ev.TrackIdx))
                    {
                        CurEventIdx++;
                        continue;
                    }
                }

                // BGMや自動演奏トラックのイベントを再生する。
                PlayEvent(ev.TrackIdx, ev, CurTick - ev.Tick, false, seek);

                // The index only moves forward, so each event is sent at most once until Reset
                // sets it back to 0.
                ++CurEventIdx;
            }
        }

        // 再生する(しない)トラックの設定
        public void SetPlayTrackNum( uint startTrackIdx, uint trackCnt )
        {
            // Only turns tracks on and never turns others off. An index out of range throws
            // partway through, after the earlier tracks are already on.
            for( uint trackIdx = startTrackIdx; trackIdx < ( startTrackIdx + trackCnt ); ++trackIdx )
            {
                SetPlayTrack( trackIdx, true );
            }
            // Only the start index is stored. PlayTrackCnt is kept by SetPlayTrack and counts
            // every enabled track, not trackCnt.
            PlayTrackStartNum = startTrackIdx;
        }

        // プレイするトラック(プレイしないトラック)の設定
        public void SetPlayTrack( uint trackIdx, bool isOn )
        {
            if ( trackIdx >= TRACK_NUM )
            {
                throw new Exception( "ERROR: bad track idx = " + trackIdx + ", play switch = " + isOn );
            }
            TrackInfomation info = TrackInfo[trackIdx];
            // The count changes only on a real switch, so setting the same value again does not
            // count it twice.
            if ( ( info.IsPlayTrack == true ) && ( isOn == false ) )
            {
                PlayTrackCnt--;
            }
            else if ( ( info.IsPlayTrack == false ) && ( isOn == true ) )
            {
                PlayTrackCnt++;
            }
            info.IsPlayTrack = isOn;
        }

        // 指定のトラックがプレイするトラックかどうか
        public bool IsPlayTrack( uint trackIdx )
        {
            if ( trackIdx >= TRACK_NUM )
            {
                throw new Exception( "ERROR: bad track idx = " + trackIdx );
            }
            return TrackInfo[trackIdx].IsPlayTrack;
        }
		
		// 指定のトラックの音量を設定(0～127)
        public void SetTrackVolume( uint trackIdx, float volume, bool isOverwrite )
        {
			if ( trackIdx >= TRACK_NUM )
			{
				throw new Exception( "ERROR: bad track idx = " + trackIdx );
			}
            SetTrackVolume(TrackInfo[trackIdx], volume, isOverwrite);
		}

        /// <summary>
        /// Clamps to the range 0 to VELOCITY_MAX. With isOverwrite false, the value is not stored,
        /// and the sound receives GetVolumeOutput computed from the stored state. Mute uses this
        /// path.
        /// </summary>
        protected void SetTrackVolume(TrackInfomation trackInfo, float volume, bool isOverwrite)
        {
            if (volume < 0.0f)
            {
                volume = 0.0f;
            }
            else if (volume > VELOCITY_MAX)
            {
                volume = VELOCITY_MAX;
            }
            if (isOverwrite)
            {
                trackInfo.Volume = volume;
            }
            // Only the sound most recently started on the track gets the new volume.
            if (trackInfo.LastSound != null)
            {
                trackInfo.LastSound.SetVolume(trackInfo.GetVolumeOutput());
            }
        }

		// 指定のトラックの音量を取得(0～127)
		public float GetTrackVolume( uint trackIdx )
		{
			if ( trackIdx >= TRACK_NUM )
			{
				throw new Exception( "ERROR: bad track idx = " + trackIdx );
			}
			return TrackInfo[trackIdx].Volume;
		}

		// 指定のトラックのミューティング
        public void SetTrackMute( uint trackIdx, bool isMute )
        {
			if ( trackIdx >= TRACK_NUM )
			{
				throw new Exception( "ERROR: bad track idx = " + trackIdx );
			}
            // IsMute is set first so that GetVolumeOutput, called inside SetTrackVolume, already
            // sees it.
            TrackInfo[trackIdx].IsMute = isMute;
            SetTrackVolume( trackIdx, ( ( isMute == true ) ? 0.0f : GetTrackVolume( trackIdx ) ), false );
		}

        // プレイイベント通知の設定
        public void SetPlayEventNotify( uint trackIdx, bool isNotify )
        {
            if ( trackIdx >= TRACK_NUM )
            {
                throw new Exception( "ERROR: bad track idx = " + trackIdx );
            }
            TrackInfo[trackIdx].IsNotify = isNotify;
        }

        // イベントを再生
        public int PlayEvent( uint trackIdx, ScoreEventBase scoreEvent, uint elapsedTick, bool stopSound, bool seek )
        {
			if ( trackIdx >= TRACK_NUM )
			{
				throw new Exception( "ERROR: bad track idx = " + trackIdx );
			}
            return PlayEvent(TrackInfo[trackIdx], scoreEvent, elapsedTick, stopSound, seek);
        }

        // イベントを再生
        protected int PlayEvent(TrackInfomation trackInfo, ScoreEventBase scoreEvent, uint elapsedTick, bool stopSound, bool seek)
        {
            // The notification comes before the type switch, so it fires even when the event ends
            // up silent because of a seek or disabled key sounds.
            if (trackInfo.IsNotify)
            {
                OnNotifyPlayEvent(trackInfo, scoreEvent, elapsedTick);
            }

            // -1 is returned for volume and tempo events and whenever nothing was played.
            int voiceId = -1;
            switch (scoreEvent.Type)
            {
                case ScoreDefine4Mobile.EVENT_TYPE.Default:
                    // シークの場合は発音しない。ただし、BGMは発音する。
                    if (seek == true && scoreEvent.InsNo != BGM_INS_NO)
                    {
                        break;
                    }

                    // With stopSound true, the event's instrument is stopped instead of played.
                    if (stopSound == false)
                    {
                        voiceId = PlayDefaultSound(trackInfo, scoreEvent, elapsedTick);
                    }
                    else
                    {
                        StopDefaultSound(trackInfo, scoreEvent);
                    }
                    break;
                case ScoreDefine4Mobile.EVENT_TYPE.Volume:
                    // A volume event replaces the stored track volume and updates the sound
                    // currently playing.
                    SetTrackVolume( trackInfo, scoreEvent.Volumef, true );
                    break;
                case ScoreDefine4Mobile.EVENT_TYPE.Tempo:
                    // シークの場合は変更しない。
                    if (seek == true)
                    {
                        // The tempo is skipped while seeking because Play has already applied the
                        // tempo of the section at the seek tick.
                        break;
                    }
                    SetTempo( scoreEvent.Tempo );
                    break;

                default:
                    // Event types other than Default, Volume and Tempo throw.
                    throw new Exception( "ERROR: do not handling EventType(" + scoreEvent.Type + ")" );
            }
            return voiceId;
        }

        // 通常発声イベントを再生
        protected int PlayDefaultSound(TrackInfomation trackInfo, ScoreEventBase scoreEvent, uint elapsedTick)
        {
            // キー音サウンドが無効の場合は何もしない
            if (DisableKeySounds == true)
            {
                return -1;
            }

            // An instrument number with no loaded sound is silently skipped.
            ScoreSoundBase sound = Score.GetSound(scoreEvent.InsNo);
            if (sound == null)
            {
                return -1;
            }
            // 複合的なサウンド再生
            int voiceId = PlayAdvancedSound( trackInfo, scoreEvent, sound, elapsedTick );
            return voiceId;
        }

        // 通常発声イベントを停止
        protected void StopDefaultSound(TrackInfomation trackInfo, ScoreEventBase scoreEvent)
        {
            ScoreSoundBase sound = Score.GetSound(scoreEvent.InsNo);
            if (sound == null)
            {
                return;
            }
            // 複合的なサウンド停止
            StopAdvancedSound(trackInfo, scoreEvent, sound);
        }

        // 複合的なサウンド再生
        protected int PlayAdvancedSound(TrackInfomation trackInfo, ScoreEventBase scoreEvent, ScoreSoundBase scoreSound, uint elapsedTick)
        {
            // LastEvent is stored before computing the volume, because GetVolumeOutput multiplies
            // by that event's velocity.
            if (trackInfo.LastSound != null)
            {
                trackInfo.LastSound = null;
            }
            trackInfo.LastSound = scoreSound;
            trackInfo.LastEvent = scoreEvent;

            float vol = trackInfo.GetVolumeOutput();

            // 経過時間は負はありえないので範囲外用心
            long msec = TimeSection.GetTimeMsLength( scoreEvent.Tick, scoreEvent.Tick + elapsedTick );
            // msec is how late the event is, converted from elapsed ticks through the tempo map.
            // For example, 48 ticks late at 120 bpm with TPB 480 gives 50 ms. The sound then
            // starts that far in, with CurMsTime - msec as the moment it would have started on
            // time.
            if ( msec < 0 )
            {
                msec = 0;
            }
            return scoreSound.Play( vol, scoreEvent.Panf, msec, CurMsTime - msec );
        }

        // 複合的なサウンド停止
        protected void StopAdvancedSound(TrackInfomation trackInfo, ScoreEventBase scoreEvent, ScoreSoundBase scoreSound)
        {
            // Stops the track's last sound even when it belongs to a different instrument than
            // scoreSound.
            if (trackInfo.LastSound != null)
            {
                trackInfo.LastSound.Stop();
                trackInfo.LastSound = null;
            }

            // LastEvent is cleared only if it is the event being stopped.
            if (scoreEvent == trackInfo.LastEvent)
            {
                trackInfo.LastEvent = null;
            }
            scoreSound.Stop();
        }

        // サウンドを一斉に停止
        protected void StopSoundAll()
        {
            // 直接再生しているサウンドを一斉停止
            for (uint sndIdx = 0; sndIdx < INS_NUM; sndIdx++)
            {
                // Stops every instrument slot, then forgets each track's last sound and event, so
                // later volume changes reach no stopped sound.
                ScoreSoundBase sound = Score.Sounds[(int)sndIdx];
                if (sound != null)
                {
                    sound.Stop();
                }
            }

            // トラック再生のSEを一斉停止
            for (uint trackIdx = 0; trackIdx < TrackInfo.Length; trackIdx++)
            {
                if (TrackInfo[trackIdx] != null)
                {
                    TrackInfo[trackIdx].LastSound = null;
                    TrackInfo[trackIdx].LastEvent = null;
                }
            }
        }

        // 定位チェック用の文字列バッファ
        protected StringBuilder SB = new StringBuilder(512);

        //  --------------------- 以下派生クラスに

        // オープンする時の処理
        protected abstract void OnOpen(ScoreLoadData4Mobile scoreLoadData);

        // リセットをする時の処理
        protected abstract void OnReset();

        // クローズする時の処理
        protected abstract void OnClose();

        // Begin STATEが切り替わるまでwaitする処理
        protected abstract bool OnWaiting(WAIT_STATE waitState);

        // 演奏開始時
        protected virtual void OnPlay(uint tick) { }	//作って当たり前の処理ではないので virual

        // 演奏停止時
        protected virtual void OnStop() { }

        // 一時停止時
        protected virtual void OnPause() { }

        // 演奏再開時
        protected virtual void OnResume() { }

        // テンポ設定用
        protected virtual void OnSetTempo( float tempo ) { }

        // アップデート時
        protected abstract void OnUpdate(bool mainLoop);

        // プレイイベント通知
        protected abstract void OnNotifyPlayEvent( TrackInfomation trackInfo, ScoreEventBase scoreEvent, uint elapsedTick );

        // 発音定位チェック用
        protected void CheckPanning( uint pan, float panf, TrackInfomation trackInfo, ScoreEventBase scoreEvent, ScoreSoundBase scoreSound_ )
        {
            // Centre pan returns at once. Otherwise the sound is read as an OBRAZOUnitySound, and
            // a text with pan, channel count, instrument, track and note index is left in SB.
            if (pan == PAN_LIMIT_CENTER)
            {
                return;
            }

            // Read as a OBRAZOUnitySound to reach its audio handle and name.
            OBRAZOUnitySound theSound = scoreSound_ as OBRAZOUnitySound;
            SimpleALForCS.SIMPLEAL_BUFFER_INFO info = SimpleALForCS.LoadInfo( theSound.Audio.Handle );

            // Setting the length to zero reuses the same buffer on each call.
            SB.Length = 0;
            SB.Append("pan = ").Append(pan).Append('(').Append(panf).Append("), channel = ").Append(info.channelCount).Append(", ins no =").Append(scoreEvent.InsNo).Append('(').Append(theSound.SoundName).Append("), track = ").Append(trackInfo.TrackIdx).Append(", note idx = ").Append(scoreEvent.EventIdx);
        }

        // トラック情報
        public sealed class TrackInfomation
        {
            public bool IsPlayTrack { get; set; }
            public bool IsNotify { get; set; }
            public uint TrackIdx { get; set; }
            public float Volume { get; set; }
            public bool IsMute { get; set; }
            /// <summary>
            /// Set by PlayAdvancedSound. Volume and mute changes go to this sound.
            /// </summary>
            public ScoreSoundBase LastSound { get; set; }
            public ScoreEventBase LastEvent { get; set; }

            // 出力する音量
            public float GetVolumeOutput()
            {
                // Muted tracks give 0. Otherwise the stored volume is squared and multiplied by
                // the last event's velocity. For example, volume 0.5 and velocity 0.8 give 0.25 ×
                // 0.8 = 0.2.
                if (IsMute)
                {
                    return 0.0f;
                }

                float a = Volume;
                a *= a;

                float b = 1;
                if (LastEvent != null)
                {
                    // With no last event, the velocity factor stays 1.
                    b = LastEvent.VelocityfVelocityf;
                }

                return a * b;
            }
        }
	}

    /// <summary>
    /// スコアで使用する子を汎用化したサウンド(Mobile以外)
    /// </summary>
    public abstract class ScoreSoundBase
    {
        public uint InsNo { get; private set; }
        public string SoundName { get; protected set; }

        /// <summary>
        /// Stores the instrument number and file name before OnOpen, so the derived class can read
        /// them, and returns OnOpen's result.
        /// </summary>
        public bool Open(ScoreBase score, uint insNo, string filename, bool isStream, bool isForceCreate)
        {
            InsNo = insNo;
            SoundName = filename;

            return OnOpen(score, isStream, isForceCreate);
        }

        public void Reset(ScoreBase score)
        {
            OnReset(score);
        }

        public void Close(ScoreBase score)
        {
            OnClose(score);
        }

        /// <summary>
        /// PlayAdvancedSound passes how many milliseconds into the sound to start, and the score
        /// time at which the sound would have begun.
        /// </summary>
        public abstract int Play( float vol, float pan, long seekTimeMs, long playStartTimeMs );
        public abstract void Update( long currentTimeMs );
        public abstract void Stop();

        public abstract void Pause();

        public abstract void Resume();

        public abstract void SetVolume(float vol);

        protected abstract bool OnOpen(ScoreBase score, bool isStream, bool isForceCreate );

        protected abstract void OnReset(ScoreBase score);

        protected abstract void OnClose(ScoreBase score);
    }

    /// <summary>
    /// テンポごとの時間セクション
    /// </summary>
    public class ScoreTimeSection
    {
        /// <summary>
        /// Size passed to the FixedPool that holds the tempo sections.
        /// </summary>
        const int TIME_SECTION_NUM = 512;

        /// <summary>
        /// One span of constant tempo, where StartTick to LastTick maps to StartMsTime to
        /// LastMsTime. Next to each other, sections share their boundary tick and time. Idx is the
        /// section's position in Datas.
        /// </summary>
        public sealed class Data
        {
            public uint StartTick { get; set; }
            public uint LastTick { get; set; }
            public long StartMsTime { get; set; }
            public long LastMsTime { get; set; }
            public float Tempo { get; set; }
            public uint Idx { get; set; }
        }

        // For Mobile コンストラクタ
        public ScoreTimeSection()
        {
            this.Datas = new FixedPool<Data>(TIME_SECTION_NUM, TIME_SECTION_NUM, delegate(FixedPool<Data> p)
            {
                // データの初期化処理が不要の時は、コーディングをして生成時には何もしないようにしてください。
                return new Data();
            });
        }

        /// <summary>
        /// Copied from the score in Open and used by the instance conversions.
        /// </summary>
        public uint TPB { get; private set; }

        /// <summary>
        /// 時間セクションのデータ
        /// </summary>
        public FixedPool<Data> Datas { get; private set; }

        /// <summary>
        /// The first section starts at tick 0 and 0 ms with the score's tempo. Each tempo event at
        /// a later tick closes the current section and starts a new one at the same tick and time.
        /// A tempo event at the current start tick only replaces the tempo.
        /// </summary>
        public void Open(ScoreBase score)
        {
            TPB = score.TPB;

            Data timeData = Datas.Alloc();
            timeData.StartTick = 0;
            timeData.StartMsTime = 00;
            timeData.Tempo = score.Tempo;
            timeData.Idx = 0;

            ScoreEventBase scoreEvent = null;
            uint count = (uint)score.Events.Count;
            for (uint i = 0; i < count; i++)
            {
                scoreEvent = score.Events[(int)i];
                if (scoreEvent.Type == ScoreDefine4Mobile.EVENT_TYPE.Tempo)
                {
                    if (timeData.StartTick != scoreEvent.Tick)
                    {
                        // Tempo events must come in increasing tick order, or Open throws.
                        if (timeData.StartTick >= scoreEvent.Tick)
                        {
                            throw new Exception(string.Format("ERROR: bad tempo({0}) tick = {1}, prev tempo({2}) tick = {3}", scoreEvent.Tempo, scoreEvent.Tick, timeData.Tempo, timeData.StartTick));
                        }
                        timeData.LastTick = scoreEvent.Tick;
                        // タイム加算
                        uint tick = (timeData.LastTick - timeData.StartTick);
                        // For example, 960 ticks at tempo 120 with TPB 480 add 1000 ms to the
                        // start time.
                        timeData.LastMsTime = timeData.StartMsTime + CalcTickToTime(tick, timeData.Tempo, score.TPB);
                        // インデックス記録
                        timeData.Idx = (uint)(Datas.Count - 1);

                        // 次のデータ追加
                        Data newTimeData = Datas.Alloc();
                        // These copied end values are temporary and are overwritten when this
                        // section is closed in turn.
                        newTimeData.LastTick = timeData.LastTick;
                        newTimeData.LastMsTime = timeData.LastMsTime;
                        newTimeData.Idx = timeData.Idx;
                        newTimeData.StartTick = timeData.LastTick;
                        newTimeData.StartMsTime = timeData.LastMsTime;
                        newTimeData.Tempo = scoreEvent.Tempo;

                        timeData = newTimeData;
                    }
                    else
                    {
                        // Several tempo events at one tick leave the last one's tempo. A tempo
                        // event at tick 0 replaces the score's starting tempo.
                        timeData.Tempo = scoreEvent.Tempo;
                    }
                }
            }
            // 最後にデータ追加
            if (timeData.StartTick != score.EndTick)
            {
                // The last section must start before the score's end tick.
                if (timeData.StartTick >= score.EndTick)
                {
                    throw new Exception(string.Format("ERROR: bad tempo({0}) tick = {1}, score end tick = {2}", timeData.Tempo, timeData.StartTick, score.EndTick));
                }
                // The last section is left open ended, so any later tick or time still falls
                // inside it.
                timeData.LastTick = UInt32.MaxValue;
                timeData.LastMsTime = UInt32.MaxValue;
                timeData.Idx = (uint)(Datas.Count - 1);
            }
        }

        public void Close()
        {
            Datas.Clear();
        }

        // algorithm

        /// <summary>
        /// 経過時間からTickを求める
        /// </summary>
        public static uint CalcTimeToTick(long time, double tempo, double tickPerBeat)
        {
            // Divides the time by the milliseconds per tick and truncates. For example, 100 ms at
            // 120 bpm with TPB 480 gives 96 ticks.
            return (uint)(time / (60000.0D / (tempo * tickPerBeat)));
        }

        public uint CalcTimeToTick(long time)
        {
            // time から idx を算出
            Data data = SearchTimeSectionFromMsTime(time);
            if (data == null)
            {
                // Throws when no section covers the time, for example when the pool is empty.
                throw new Exception(string.Format("ERROR: TIME_OVER = {0}", time));
            }

            long timeDiff = time - data.StartMsTime;

            return data.StartTick + CalcTimeToTick(timeDiff, data.Tempo, TPB);
        }

        // Idxを元にデータ取得
        public Data GetTimeSection(uint idx)
        {
            if ((uint)Datas.Count <= idx)
            {
                throw new Exception(string.Format("ERROR: GetTimeSection() bad idx = {0}", idx));
            }
            return Datas[(int)idx];
        }

        // tickを元にidxを取得
        public Data SearchTimeSectionFromTick(uint tick)
        {
            return SearchTimeSectionFromTick(tick, 0, uint.MaxValue);
        }

        public Data SearchTimeSectionFromTick(uint tick, uint startIdx, uint endIdx)
        {
            // UInt32.MaxValue as the end index means the whole pool.
            if (endIdx == (UInt32.MaxValue))
            {
                endIdx = (uint)Datas.Count;
            }

            return RecursiveBinarySearchTimeSectionFromTick(tick, startIdx, endIdx, Datas);
        }

        public Data SearchTimeSectionFromMsTime(long msTime)
        {
            return SearchTimeSectionFromMsTime(msTime, 0, UInt32.MaxValue);
        }

        public Data SearchTimeSectionFromMsTime(long msTime, uint startIdx, uint endIdx)
        {
            if (endIdx == (UInt32.MaxValue))
            {
                endIdx = (uint)Datas.Count;
            }

            return RecursiveBinarySearchTimeSectionFromMsTime(msTime, startIdx, endIdx, Datas);
        }

        /// <summary>
        /// バイナリサーチ
        /// </summary>
        //　大小の範囲で挟み込んで考えたらめっちゃ処理簡単になった
        private static Data RecursiveBinarySearchTimeSectionFromTick(uint tick, uint startIdx, uint endIdx, FixedPool<Data> timeDatas)
        {
            // Searches the half-open range from startIdx to endIdx, and an empty range gives null.
            // A tick on a shared boundary can match either neighbouring section. For example, with
            // sections 0–960 and 960 onward, tick 960 checks index 1 first and returns the second
            // section.
            var difference = (endIdx - startIdx);
            if (difference == 0)
            {
                return null;
            }

            // The cast truncates, so this is the lower half of the range. For example, startIdx 2
            // and endIdx 5 give 3.
            var middleIdx = startIdx + (uint)(difference * 0.5);
            var middleData = timeDatas[(int)middleIdx];

            if (middleData.LastTick < tick)
            {
                return RecursiveBinarySearchTimeSectionFromTick(tick, middleIdx + 1, endIdx, timeDatas);
            }
            else if (middleData.StartTick > tick)
            {
                return RecursiveBinarySearchTimeSectionFromTick(tick, startIdx, middleIdx, timeDatas);
            }
            else
            {
                return middleData;
            }
        }

        /// <summary>
        /// バイナリサーチ
        /// </summary>
        //　大小の範囲で挟み込んで考えたらめっちゃ処理簡単になった
        private static Data RecursiveBinarySearchTimeSectionFromMsTime(long msTime, uint startIdx, uint endIdx, FixedPool<Data> timeDatas)
        {
            // Same search as the tick version, on StartMsTime and LastMsTime.
            var difference = (endIdx - startIdx);
            if (difference == 0)
            {
                return null;
            }

            var middleIdx = startIdx + (uint)(difference * 0.5);
            var middleData = timeDatas[(int)middleIdx];

            if (middleData.LastMsTime < msTime)
            {
                return RecursiveBinarySearchTimeSectionFromMsTime(msTime, middleIdx + 1, endIdx, timeDatas);
            }
            else if (middleData.StartMsTime > msTime)
            {
                return RecursiveBinarySearchTimeSectionFromMsTime(msTime, startIdx, middleIdx, timeDatas);
            }
            else
            {
                return middleData;
            }
        }

        /// <summary>
        /// Both ends go through the tempo map, so a span that crosses a tempo change counts each
        /// part at its own tempo.
        /// </summary>
        public long GetTimeMsLength(uint startTick, uint EndTick)
        {
            return this.CalcTickToTime(EndTick) - this.CalcTickToTime(startTick);
        }

        /// <summary>
        /// Tickから経過時間を求める
        /// </summary>
        //　タイミングが合わない場合は、ここと、対応する 対の実装を見比べてみましょう
        //　小数点以下の結果を求めるケースを想定していないので、精度以上の計算が混ざるとうまく動作しないことがあると認識しています。
        // そのため、タイミングが合わない場合など、不具合があった時は、まずは、ここのコードの見直しが必要です。
        public static long CalcTickToTime(uint tick, double tempo, double tickPerBeat)
        {
            // Multiplies the tick count by milliseconds per tick and truncates toward zero.
            return (long)(tick * (60000.0D / (tempo * tickPerBeat)));
        }

        /// <summary>
        /// Finds the section that contains the tick and adds the time for the ticks past its start.
        /// For example, with 0–960 at tempo 120 ending at 1000 ms, then tempo 60 and TPB 480, tick
        /// 1440 gives 1000 + 480 × 2.083 = 2000 ms.
        /// </summary>
        public long CalcTickToTime(uint tick)
        {
            // tick から Data を算出
            Data data = SearchTimeSectionFromTick(tick, 0, (uint)Datas.Count);
            if (data == null)
            {
                // Throws when the pool is empty, for example before Open or after Close.
                throw new Exception(string.Format("ERROR: TICK_OVER = {0}", tick));
            }

            uint tickDiff = (tick - data.StartTick);

            long time = data.StartMsTime + CalcTickToTime(tickDiff, data.Tempo, TPB);

            return time;
        }
    }
}
