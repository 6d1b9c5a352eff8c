/*
 * Runs the per-play game rules for a score player: score, combo, judgement counts and accuracy, a
 * life gauge with a limited refill, break shields, randomly placed lucky notes, and a fever gauge
 * with Off/Full/On states. SetupStatus comes before Open, because Open derives LifeMax and FeverMs
 * from LifePlus and FeverPlus. Reset then rebuilds per-play state and picks the lucky notes.
 * OnUpdateJudgment handles each judged note and may rewrite its judgement before the Calc steps
 * read it. Run advances fever and refill over time and samples the life graph every 500 ms.
 */
using System;
using UnityEngine;
using TALRARA;

public class DMQProgram : IDMTProgram
{
    /// <summary>
    /// Off means the gauge is below 1, and Full means it reached 1 but fever hasn't started. On is
    /// entered only through FeverOn and lasts until FeverMs elapses.
    /// </summary>
    public enum FEVER_STATE : int
    {
        Off = 0,
        Full,
        On,
    }

    public delegate void OnEventCallback(DMQProgram program);
    public event OnEventCallback OnBreakShield;
    public event OnEventCallback OnLucky;

    /// <summary>
    /// immediate is passed through from FeverOff/FeverFull and is true when Reset forces the state.
    /// </summary>
    public delegate void OnEventFeverStateCallback(DMQProgram program, bool immediate);
    public event OnEventFeverStateCallback OnEventFeverOff;
    public event OnEventFeverStateCallback OnEventFeverFull;

    public delegate void OnEventFeverOnCallback(DMQProgram program, long msTime);
    public event OnEventFeverOnCallback OnEventFeverOn;

    public delegate void OnEventGaugeRefillCallback(DMQProgram program, bool on);
    public event OnEventGaugeRefillCallback OnGaugeRefill;

    /// <summary>
    /// offset is new life minus old life; auto is true for initialization and refill animation,
    /// false for judgement-driven changes.
    /// </summary>
    public delegate void OnEventLifeCallback(DMQProgram program, float offset, bool auto);
    public event OnEventLifeCallback OnLife;

    public DMQProgram()
    {
        CurrentPlayData = new PlayData();
    }

    public PlayData CurrentPlayData { get; private set; }

    public bool Vibration { get; private set; }

    public float LifeGameover { get; private set; }
    public float LifeMax { get; private set; }
    /// <summary>
    /// Refill animates over this many milliseconds.
    /// </summary>
    protected const int GaugeRefillTimeDelay = 500;
    /// <summary>
    /// Life value the refill animation starts from; life gained from judgements during a refill is
    /// added here too, and it becomes -1 once the refill stops.
    /// </summary>
    protected float GaugeRefillStart;
    /// <summary>
    /// CurMsTime at which the current refill began.
    /// </summary>
    protected int GaugeRefillTimeStart = -1;
    
    public FEVER_STATE FeverState { get; private set; }
    public float FeverGauge { get; private set; }
    public float FeverAdd { get; private set; }
    public long FeverStartMsTime { get; private set; }
    /// <summary>
    /// Added to the elapsed fever time in Run, so a nonzero value shortens the remaining fever.
    /// </summary>
    public int FeverStartNextStageOffset { get; private set; }
    /// <summary>
    /// Extra score earned during fever; it moves into PlayData.FeverBonus when fever turns off from
    /// On.
    /// </summary>
    public uint FeverBonusTemp { get; private set; }

    public int LuckyMaximum { get; private set; }
    public float FeverPlus { get; private set; }
    public long FeverMs { get; private set; }
    public int FeverLimit { get; private set; }
    /// <summary>
    /// Holds positions in DefaultNoteEvents already chosen as lucky notes, so none is picked twice.
    /// </summary>
    private FixedValueArray<int> LuckyBonusEvents = new FixedValueArray<int>(128);
    public int BreakShieldMaximum { get; private set; }
    public int BreakShieldRemain { get; private set; }
    public byte BreakShieldJudgement { get; private set; }
    public float GaugeRefill { get; private set; }
    public int GaugeRefillLimit { get; private set; }

    public bool IsGaugeRefill { get; private set; }

    public float LifePlus { get; private set; }
    public float RecoverPlus { get; private set; }
    public bool AntiGameover { get; private set; }
    public bool AntiEffector { get; private set; }

    public void SetupStatus(bool vibration, int luckyMax,
        int feverLimit, float feverPlus,
        int breakShieldCount, byte breakShieldJudgement,
                    float gaugeRefill, float lifePlus, float recoverPlus,
            bool antiGameover)
    {
        Vibration = vibration;

        LuckyMaximum = luckyMax;
        BreakShieldMaximum = breakShieldCount;
        BreakShieldJudgement = breakShieldJudgement;
        FeverPlus = feverPlus;
        FeverLimit = feverLimit;
        GaugeRefill = gaugeRefill;
        // A refill limit of 1 is set only when a positive refill amount is given.
        if (0 < GaugeRefill)
        {
            GaugeRefillLimit = 1;
        }

        LifePlus = lifePlus;
        RecoverPlus = recoverPlus;
        AntiGameover = antiGameover;
    }

    public UIAtlas NoteSkinAtlas { get; private set; }
    public UIAtlas StatusBarSkinAtlas { get; private set; }

    public void SetNoteSkin(UIAtlas noteSkinAtlas)
    {
        NoteSkinAtlas = noteSkinAtlas;
    }

    public void SetStatusBarSkin(UIAtlas statusBarSkinAtlas)
    {
        StatusBarSkinAtlas = statusBarSkinAtlas;
    }

    //----------------------------------------------------------------------
    // IDMTProgram Functions
    //----------------------------------------------------------------------
    public void Open(OBRAZOScorePlayer scorePlayer)
    {
        UserData UserData = new UserData();
        UserData.djLevel = 1;
        UserData.mode = 0;
        UserData.stageNo = 1;
        UserData.songId = 1;

        LifeGameover = 0;
        // For example, LIFE_MAX 100 with LifePlus 20 gives a LifeMax of 120.
        LifeMax = (scorePlayer.Config.LIFE_MAX + LifePlus);

        // Gauge fraction per unit of FEVERGAUGE weight: FEVER_COUNT 50 over 500 notes gives 0.1.
        FeverAdd = scorePlayer.Config.FEVER_COUNT / (float)scorePlayer.NoteCount;
        // FeverPlus is in seconds, so FEVER_MS 10000 with FeverPlus 1.5 gives 11500 ms.
        FeverMs = (long)(scorePlayer.Config.FEVER_MS + (uint)(FeverPlus * 1000f));
    }

    public void Reset(OBRAZOScorePlayer scorePlayer)
    {
        CurrentPlayData.Clear();
        FeverStartMsTime = 0;
        FeverBonusTemp = 0;

        BreakShieldRemain = BreakShieldMaximum;

        // Stopping an active refill also clears the player's Invincible flag, which the refill had
        // set.
        if (IsGaugeRefill)
        {
            StopGaugeRefill(scorePlayer);
        }
        // Zeroing first means OnLife reports the whole gain as an auto change.
        InitLifeGauge(LifeMax);

        // One graph slot per 500 ms plus one, so a 120 s song gets 241 slots covering indices 0 to
        // 240.
        int count = (int)(scorePlayer.Score.PlayTimeSec / 0.5f) + 1;
        CurrentPlayData.LifeGaugeByTime.Resize(count);
        
        // 254 is what OnUpdateResultGraph writes for a life rate of 1.
        CurrentPlayData.LifeGaugeByTime[0] = 254; // cause currently LifeGauge is full

        FeverGauge = 0;
        FeverStartNextStageOffset = 0;

        // With the gauge just zeroed, the Off branch runs and listeners are told immediately.
        if (FeverGauge < 1f)
        {
            FeverOff(true);
        } else
        {
            FeverFull(true);
        }

        PrepareLuckyBonuses(scorePlayer);
    }

    /// <summary>
    /// Clears both lucky markers on every default note, then marks min(LuckyMaximum, note count)
    /// distinct random positions with Special1 = 1. Random.Range with ints excludes the upper
    /// bound, and the do/while loop redraws until it finds an unused position.
    /// </summary>
    private void PrepareLuckyBonuses(OBRAZOScorePlayer scorePlayer)
    {      
        int notesCount = scorePlayer.DefaultNoteEvents.Count;
        LuckyBonusEvents.Clear();
        for (int i = 0; i < notesCount; ++i)
        {
            int bNote = scorePlayer.DefaultNoteEvents[i];
            scorePlayer.NoteEvents[bNote].Special1 = scorePlayer.NoteEvents[bNote].Special2 = 0;
        }

        for (int i = 0, length = Mathf.Min(LuckyMaximum, notesCount); i < length; ++i)
        {
            int notePos;
            do
            {
                notePos = UnityEngine.Random.Range(0, notesCount);
            } while (LuckyBonusEvents.Contains(notePos));

            scorePlayer.NoteEvents[scorePlayer.DefaultNoteEvents[notePos]].Special1 = 1;
            LuckyBonusEvents.Add(notePos);
        }
    }

    public void Close(OBRAZOScorePlayer scorePlayer)
    {
        SetNoteSkin(null);
        SetStatusBarSkin(null);
        // Passing false means fever stops and its bonus is banked only if it is On; from Off,
        // nothing happens and no event fires.
        FeverOff(false);

        // Fills graph slots still holding 255 before the play data is read.
        OnUpdateResultGraphFinally(scorePlayer);
    }

    public bool Waiting(OBRAZOScorePlayer scorePlayer, TORVOTEC.ScorePlayerBase.WAIT_STATE waitState)
    {
        // This program never holds the score player in a wait state.
        return false;
    }
    /// <summary>
    /// Advances the fever state once per frame. Off moves to Full when the gauge reaches 1, Full
    /// drops back to Off if the gauge fell below 1, and On drains the gauge with time.
    /// </summary>
    public void Run(OBRAZOScorePlayer scorePlayer)
    {
        switch (FeverState)
        {
            case FEVER_STATE.Off:
                if (FeverGauge >= 1f)
                {
                    FeverFull(false);
                }
                break;
            case FEVER_STATE.Full:
                if (FeverGauge < 1f)
                {
                    FeverOff(false);
                }
                break;
            case FEVER_STATE.On:
                if ((scorePlayer.CurMsTime - FeverStartMsTime + FeverStartNextStageOffset) > FeverMs)
                {
                    FeverGauge = 0;
                    FeverOff(false);
                } else
                {
                    // The gauge drains linearly, e.g. 2500 ms into a 10000 ms fever leaves 0.75.
                    FeverGauge = 1f - (float)(scorePlayer.CurMsTime - FeverStartMsTime + FeverStartNextStageOffset) / FeverMs;
                }
                break;
        }

        // The graph is sampled before the refill step, so it records life from before this frame's
        // refill change.
        OnUpdateResultGraph(scorePlayer);
        OnUpdateGaugeRefill(scorePlayer);
    }

    /// <summary>
    /// Writes the life rate scaled to 0..254 into the 500 ms slot for the current time. For
    /// example, CurMsTime 1750 selects slot 3, and life 60 of 100 stores 152. Times past the last
    /// slot are ignored.
    /// </summary>
    protected void OnUpdateResultGraph(OBRAZOScorePlayer scorePlayer)
    {
        int index = (int)(scorePlayer.CurMsTime / 500);
        if (CurrentPlayData.LifeGaugeByTime.Count <= index)
        {
            return;
        }

        float lifeRate = Mathf.Clamp01(CurrentPlayData.LifeGauge / LifeMax);
        byte value = (byte)(lifeRate * 254);
        CurrentPlayData.LifeGaugeByTime[index] = value;
    }

    /// <summary>
    /// Forward-fills: each 255 entry takes the last value that wasn't 255, starting from slot 0, so
    /// [254,255,255,100] becomes [254,254,254,100].
    /// </summary>
    protected void OnUpdateResultGraphFinally(OBRAZOScorePlayer scorePlayer)
    {
        byte value = CurrentPlayData.LifeGaugeByTime[0];
        for (int i = 0, count = CurrentPlayData.LifeGaugeByTime.Count; i < count; ++i)
        {
            if (CurrentPlayData.LifeGaugeByTime[i] == 255)
            {
                CurrentPlayData.LifeGaugeByTime[i] = value;
            } else
            {
                value = CurrentPlayData.LifeGaugeByTime[i];
            }
        }
    }

    public void Pause(OBRAZOScorePlayer scorePlayer)
    {

    }
    public void Resume(OBRAZOScorePlayer scorePlayer)
    {

    }
    public void Stop(OBRAZOScorePlayer scorePlayer)
    {

    }

    /// <summary>
    /// Judgements after game over are ignored, and judgement 0 throws.
    /// </summary>
    public void OnUpdateJudgment(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, OBRAZOPoint obrazoPos)
    {
        if (scorePlayer.Gameover) return;

        if (noteEvent.Judgement == 0)
        {
            throw new Exception("ERROR: CHECKTYPE OBRAZODefine.ENUM_JUDGEMENT_NONE");
        }

        // AddCombo is capped at 200 and Combo is adjusted by the difference, e.g. Combo 500 with
        // AddCombo 300 becomes Combo 400 with AddCombo 200.
        if (200 <= noteEvent.AddCombo)
        {
            if (noteEvent.Combo > noteEvent.AddCombo)
            {
                noteEvent.Combo -= noteEvent.AddCombo;
                noteEvent.AddCombo = 200;
                noteEvent.Combo += noteEvent.AddCombo;
            } else
            {
                noteEvent.AddCombo = 200;
                noteEvent.Combo = 200;
            }
        }

        if (FeverState == FEVER_STATE.On)
        {
            if (noteEvent.Tick < noteEvent.JudgementStartTick)
            {
                noteEvent.JudgementStartTick = noteEvent.Tick;
            }
        }

        // The shield runs first because it can replace judgement 1 with BreakShieldJudgement,
        // which the lucky check may then upgrade if it is above 2.
        CheckBreakShield(scorePlayer, noteEvent);
        CheckLuckyBonus(scorePlayer, noteEvent);

        CalcComboCount(scorePlayer, noteEvent);
        // Score, counts, life and fever apply once per note: at its end judgement, or on the tick
        // a shield fired, since the shield turns off end judgement for long notes.
        if ((!noteEvent.BreakShield && noteEvent.IsEndJudgement)
            || (noteEvent.BreakShield && noteEvent.BreakShieldTick == scorePlayer.CurTick))
        {
            CalcScore(scorePlayer, noteEvent.Judgement, noteEvent.Combo);
            CalcJudgementCount(scorePlayer, noteEvent.Judgement, noteEvent.Combo);
            CalcLifeGauge(scorePlayer, noteEvent.Judgement, noteEvent.Combo);
            CalcFeverGauge(scorePlayer, noteEvent.Judgement, noteEvent.Combo);
        }

        // This reads the judgement after any shield or lucky rewrite.
        if (noteEvent.Judgement == 1 && Vibration)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Spends one shield on a judgement of 1. The note keeps its combo, but a first judgement adds
    /// only 1, and its judgement becomes BreakShieldJudgement. BreakShieldTick marks the tick that
    /// counts as the note's final judgement.
    /// </summary>
    public void CheckBreakShield(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent)
    {
        if (noteEvent.Judgement == 1 && 0 < BreakShieldRemain)
        {
            BreakShieldRemain--;

            if (noteEvent.IsLongNote)
            {
                // 롱노트의 끝 판정을 체크하지 않게 한다.
                noteEvent.IsEndJudgement = false;
            }

            if (noteEvent.IsFirstJudgement)
            {
                if (noteEvent.Combo > noteEvent.AddCombo)
                {
                    noteEvent.Combo -= noteEvent.AddCombo;
                    noteEvent.AddCombo = 1;
                    noteEvent.Combo += noteEvent.AddCombo;
                } else
                {
                    noteEvent.AddCombo = 1;
                    noteEvent.Combo = 1;
                }
            }

            noteEvent.BreakShield = true;
            noteEvent.BreakShieldTick = scorePlayer.CurTick;
            noteEvent.Judgement = BreakShieldJudgement;

            CurrentPlayData.BreakShieldCnt++;

            if (OnBreakShield != null)
            {
                OnBreakShield(this);
            }
        }
    }

    /// <summary>
    /// Only notes marked by PrepareLuckyBonuses with a judgement above 2 qualify; Special2 records
    /// the hit and the judgement becomes 12.
    /// </summary>
    protected void CheckLuckyBonus(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent)
    {
        // Lucky Bonus
        if (2 < noteEvent.Judgement && noteEvent.Special1 == 1)
        {
            noteEvent.Special2 = 1;
            noteEvent.Judgement = 12;
            CurrentPlayData.LuckyCnt++;
            if (OnLucky != null)
            {
                OnLucky(this);
            }
        }
    }

    /// <summary>
    /// Runs for every judgement, not only end judgements; the combo is capped at 99999 and MaxCombo
    /// tracks its peak.
    /// </summary>
    protected void CalcComboCount(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent)
    {
        // COMBO
        if (noteEvent.Judgement == 1)
        {
            CurrentPlayData.CurCombo = 0;
        } else
        {
            CurrentPlayData.CurCombo += noteEvent.AddCombo;
            CurrentPlayData.CurCombo = System.Math.Min(99999, CurrentPlayData.CurCombo);
            CurrentPlayData.MaxCombo = System.Math.Max(CurrentPlayData.MaxCombo, CurrentPlayData.CurCombo);
        }
    }

    /// <summary>
    /// During fever, every judgement other than 1 scores the slot-12 value, and the amount above
    /// the normal score also goes to FeverBonusTemp. For example, normal 100 and slot 12 at 300 add
    /// 300 to PlainScore and 200 to the bonus. Negative values add nothing.
    /// </summary>
    protected void CalcScore(OBRAZOScorePlayer scorePlayer,
                                uint judgement, uint count)
    {
        // SCORE
        if (judgement != 1)
        {
            int score = scorePlayer.Config.JUDGE_SCORE[judgement];
            if (FeverState == FEVER_STATE.On)
            {
                int lukyScore = scorePlayer.Config.JUDGE_SCORE[12];
                int diffScore = lukyScore - score;
                CurrentPlayData.PlainScore += (uint)((0 < lukyScore) ? lukyScore : 0);
                FeverBonusTemp += (uint)((0 < diffScore) ? diffScore : 0);
            }
            else
            {
                CurrentPlayData.PlainScore += (uint)((0 < score) ? score : 0);
            }
        }
    }

    /// <summary>
    /// During fever, judgements other than 1 are counted in slot 12 with rate 1; Accuracy is the
    /// mean rate over all judgements.
    /// </summary>
    protected void CalcJudgementCount(OBRAZOScorePlayer scorePlayer,
                                        uint judgement, uint count)
    {
        // JUDGEMENT
        if (FeverState == FEVER_STATE.On && judgement != 1)
        {
            CurrentPlayData.JudgementRateSum += 1;
            CurrentPlayData.JudgementCnt[12] += 1;
        }
        else
        {
            CurrentPlayData.JudgementRateSum += scorePlayer.Config.JUDGEMENT_RATE[judgement];
            CurrentPlayData.JudgementCnt[judgement] += 1;
        }

        // 입력 판정문 합계별 적중률(%)         
        CurrentPlayData.JudgementAllCnt += 1;
        CurrentPlayData.Accuracy = (0 < CurrentPlayData.JudgementAllCnt) ? (CurrentPlayData.JudgementRateSum / CurrentPlayData.JudgementAllCnt) : 0;
    }

    /// <summary>
    /// Judgement 1 applies its config change unless the player is invincible or refilling; gains
    /// are not scaled. Other judgements are scaled by 1 + RecoverPlus, e.g. +2 with 0.5 becomes +3.
    /// Life is then clamped, and reaching the floor starts a refill or ends the game.
    /// </summary>
    protected void CalcLifeGauge(OBRAZOScorePlayer scorePlayer,
                                    uint judgement, uint count)
    {
        float lifeGauge = CurrentPlayData.LifeGauge;
        if (judgement == 1)
        {
            if (scorePlayer.Invincible || IsGaugeRefill)
            {
                // IGNORE
            }
            else
            {
                // BAD는 회복 보너스를 적용하지 않는다.
                lifeGauge += scorePlayer.Config.LIFEGAUGE[judgement];
            }
        } else
        {
            float diffLife = scorePlayer.Config.LIFEGAUGE[judgement];
            if (diffLife != 0)
            {
                diffLife = diffLife + diffLife * RecoverPlus;
                lifeGauge += diffLife;

                if (IsGaugeRefill)
                {
                    GaugeRefillStart += diffLife;
                }
            }
        }

        if (IsGaugeRefill)
        {
            GaugeRefillStart = Mathf.Clamp(GaugeRefillStart, LifeGameover, LifeMax);
        }

        // With AntiGameover, the floor sits one above LifeGameover, so the refill/gameover branch
        // below is not reached.
        float lifeGaugeMin = AntiGameover ? LifeGameover + 1 : LifeGameover;
        SetLifeGauge(Mathf.Clamp(lifeGauge, lifeGaugeMin, LifeMax), false);

        if (!scorePlayer.Invincible)
        {
            if (!IsGaugeRefill && CurrentPlayData.LifeGauge <= LifeGameover)
            {
                // Life is pinned to the floor, and the refill animates up from it.
                GaugeRefillStart = CurrentPlayData.LifeGauge = LifeGameover;
                if ((long)CurrentPlayData.GaugeRefillCnt < GaugeRefillLimit)
                {
                    // 게이지 리필 시작
                    IsGaugeRefill = scorePlayer.Invincible = true;
                    // Invincible is set together with IsGaugeRefill and cleared together in
                    // StopGaugeRefill.
                    GaugeRefillTimeStart = (int)scorePlayer.CurMsTime;
                    CurrentPlayData.GaugeRefillCnt++;
                    
                    if (OnGaugeRefill != null)
                    {
                        OnGaugeRefill(this, true);
                    }
                } else
                {
                    // 게임오버
                    scorePlayer.Gameover = true;
                }
            }
        }
    }

    /// <summary>
    /// Moves life from GaugeRefillStart toward GaugeRefillStart + GaugeRefill, clamped to the life
    /// range, over 500 ms. Mathf.Lerp clamps rate to 0..1, so 250 ms from 0 with GaugeRefill 40
    /// gives 20.
    /// </summary>
    protected void OnUpdateGaugeRefill(OBRAZOScorePlayer scorePlayer)
    {
        if (IsGaugeRefill == false) return;

        float rate = (int)(scorePlayer.CurMsTime - GaugeRefillTimeStart) / (float)GaugeRefillTimeDelay;
        float lifeGauge = Mathf.Clamp(GaugeRefillStart + GaugeRefill, LifeGameover, LifeMax);

        SetLifeGauge(Mathf.Lerp(GaugeRefillStart, lifeGauge, rate), true);

        if (rate >= 1f)
        {
            // 게이지 리필 끝
            StopGaugeRefill(scorePlayer);
        }
    }

    public void StopGaugeRefill(OBRAZOScorePlayer scorePlayer)
    {
        IsGaugeRefill = scorePlayer.Invincible = false;
        GaugeRefillStart = -1f;

        if (OnGaugeRefill != null)
        {
            OnGaugeRefill(this, false);
        }
    }

    /// <summary>
    /// Zeroing first means OnLife fires with the full value whenever lifeGaugeNew is nonzero.
    /// </summary>
    public void InitLifeGauge(float lifeGaugeNew)
    {
        CurrentPlayData.LifeGauge = 0;
        SetLifeGauge(lifeGaugeNew, true);
    }

    /// <summary>
    /// OnLife fires only when the value actually changes.
    /// </summary>
    public void SetLifeGauge(float lifeGaugeNew, bool auto)
    {
        float old = CurrentPlayData.LifeGauge;
        CurrentPlayData.LifeGauge = lifeGaugeNew;
        bool has_noti = (old != lifeGaugeNew);

        if (has_noti && OnLife != null)
        {
            float offset = lifeGaugeNew - old;
            OnLife(this, offset, auto);
        }
    }

    /// <summary>
    /// The gauge grows only outside fever and while fewer than FeverLimit fevers have started. The
    /// fixed plus of 1 doubles the gain, so FeverAdd 0.01 with weight 1 adds 0.02. The result is
    /// clamped to 0..1, so negative weights can lower it.
    /// </summary>
    protected void CalcFeverGauge(OBRAZOScorePlayer scorePlayer,
                                    uint judgement, uint count)
    {
        if (FeverState != FEVER_STATE.On && CurrentPlayData.FeverCnt < FeverLimit)
        {
            // 판정문 보너스 적용
            float feverGaugeRate = FeverAdd * scorePlayer.Config.FEVERGAUGE[judgement];
            float feverGaugeRatePlus = 1f;
            float feverGaugeRateNew = feverGaugeRate + feverGaugeRate * feverGaugeRatePlus;
            FeverGauge += feverGaugeRateNew;
            FeverGauge = Math.Min(Math.Max(0, FeverGauge), 1);
        }
    }

    /// <summary>
    /// Returns false only when already Off and not forced; leaving On banks FeverBonusTemp.
    /// </summary>
    public bool FeverOff(bool immediate)
    {
        if (FeverState == FEVER_STATE.Off && !immediate) return false;

        if (FeverState == FEVER_STATE.On)
        {
            // 피버 종료 시 판정보너스 포인트를 넘겨준다.
            CurrentPlayData.FeverBonus += FeverBonusTemp;
        }

        FeverState = FEVER_STATE.Off;

        if (OnEventFeverOff != null)
        {
            OnEventFeverOff(this, immediate);
        }

        return true;
    }

    /// <summary>
    /// Moves to Full only from Off, unless forced, and only with a full gauge; returns whether it
    /// did.
    /// </summary>
    public bool FeverFull(bool immediate)
    {
        if (FeverState != FEVER_STATE.Off && !immediate) return false;

        if (FeverGauge < 1)
        {
            return false;
        }

        FeverState = FEVER_STATE.Full;

        if (OnEventFeverFull != null)
        {
            OnEventFeverFull(this, immediate);
        }

        return true;
    }

    /// <summary>
    /// Starts fever from any state but On when the gauge is full, and logs its span in 500 ms slots
    /// with the end capped at the play length. For example, msTime 30000 with FeverMs 10000 in a 35
    /// s song logs start 60 and end 70.
    /// </summary>
    public bool FeverOn(OBRAZOScorePlayer scorePlayer, long msTime)
    {
        if (FeverState == FEVER_STATE.On) return false;
        if (FeverGauge < 1f) return false;

        FeverStartMsTime = msTime;
        FeverStartNextStageOffset = 0;

        FeverBonusTemp = 0;
        FeverState = FEVER_STATE.On;

        PlayData.FeverTime elem;
        elem.start = (short)(msTime / 500);

        long endMsTime = msTime + FeverMs;
        if (endMsTime > scorePlayer.Score.PlayTimeSec * 1000f)
        {
            endMsTime = (long)(scorePlayer.Score.PlayTimeSec * 1000f);
        }
        elem.end = (short)(endMsTime / 500);

        CurrentPlayData.FeverTimes.Add(elem);
        CurrentPlayData.FeverCnt++;
        
        if (OnEventFeverOn != null)
        {
            OnEventFeverOn(this, msTime);
        }

        return true;
    }
}
