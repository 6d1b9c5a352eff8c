/*
 * Holds one note's judgement and layout state on top of the ScoreEventBase open, reset and close
 * lifecycle. OnOpen sets fixed defaults and clears the note links, and OnReset clears the per-play
 * judgement state. Prepare fills the direction, position and line fields from the score player,
 * using Tick, EndTick and TrackIdx, and must run before ContainLineNum or those fields mean
 * anything. FirstNote, PrevNote and NextNote are only set from outside this class.
 */
namespace TALRARA
{
    public sealed class OBRAZOScoreEvent : TORVOTEC.ScoreEventBase
    {
        public byte Judgement { get; set; }
        public uint Combo { get; set; }
        public uint AddCombo { get; set; }

        public bool IsFirstJudgement { get; set; }

        public bool IsEndJudgement { get; set; }

        public bool IsRight { get; private set; }
        public bool IsRightEnd { get; private set; }

        public OBRAZOPoint RealPosition { get; private set; }
        public OBRAZOPoint RealPositionEnd { get; private set; }

        public uint LineNumber { get; private set; }
        public uint LineNumberEnd { get; private set; }
        public uint LineNumberCount { get; private set; }

        // 이 노트 판정 시작 틱
        public uint JudgementStartTick { get; set; }
        // 이 노트 판정이 끝난 틱
        public uint JudgementLastTick { get; set; }

        public uint NoteType { get; set; }
        public uint NoteIdx { get; set; }

        public uint Param { get; set; }

        public bool Flip { get; set; }

        public OBRAZOScoreEvent FirstNote { get; set; }
        public OBRAZOScoreEvent PrevNote { get; set; }
        public OBRAZOScoreEvent NextNote { get; set; }

        public bool BreakShield { get; set; }
        public uint BreakShieldTick { get; set; }

        public int Special1 { get; set; }
        public int Special2 { get; set; }

        public bool SemiAutoPlaying { get; set; }
        public bool SemiAutoOverTouch { get; set; }

        public OBRAZOPoint JudgementPos;

        /// <summary>
        /// Always succeeds; the links start null here and stay so until other code assigns them.
        /// </summary>
        protected override bool OnOpen(TORVOTEC.ScoreBase score, uint trackIdx, uint eventIdx, TORVOTEC.ScoreLoadData4Mobile.EventData eventRawData)
        {
            NoteType = 0x9;
            Param = 0x0;

            Flip = false;

            FirstNote = null;
            PrevNote = null;
            NextNote = null;

            return true;
        }

        /// <summary>
        /// Clears judgement, combo, shield, special and semi-auto state for a fresh play, but
        /// leaves the layout values from Prepare and the values set in OnOpen as they are.
        /// </summary>
        protected override void OnReset(TORVOTEC.ScoreBase score)
        {
            Judgement = 0;
            Combo = 0;

            JudgementLastTick = JudgementStartTick = 0;

            JudgementPos.x = JudgementPos.y = 0;

            BreakShield = false;
            BreakShieldTick = 0;

            Special2 = Special1 = 0;

            SemiAutoPlaying = SemiAutoOverTouch = false;

            IsFirstJudgement = false;
            IsEndJudgement = false;
        }

        protected override void OnClose(TORVOTEC.ScoreBase score)
        {
        }

        /// <summary>
        /// Asks the score player for direction, real position and line number at Tick, and for a
        /// long note also at EndTick.
        /// </summary>
        public void Prepare(OBRAZOScorePlayer scorePlayer)
        {
            IsRight = scorePlayer.IsRightDirection(Tick);
            RealPosition = scorePlayer.TickToRealPosition(TrackIdx, Tick, IsRight);
            LineNumber = (uint)scorePlayer.GetLineNumber(Tick);

            if (IsLongNote)
            {
                IsRightEnd = scorePlayer.IsRightDirection(EndTick);
                RealPositionEnd = scorePlayer.TickToRealPosition(TrackIdx, EndTick, IsRightEnd);
                LineNumberEnd = (uint)scorePlayer.GetLineNumber(EndTick);
                LineNumberCount = LineNumberEnd - LineNumber;
            }
            else
            {
                // A short note has no distinct end, so every end value mirrors the start.
                IsRightEnd = IsRight;
                RealPositionEnd = RealPosition;
                LineNumberEnd = LineNumber;
                LineNumberCount = 1;
            }
        }

        public bool ContainLineNum(uint l)
        {
            return LineNumber <= l && l <= LineNumberEnd;
        }

        public int UniqueId
        {
            get
            {
                // Tick 5 on track 2 gives 200000000 - (50000 - 2000) = 199952000.
                return 200000000 - ((int)Tick * 10000 - (int)TrackIdx * 1000);
            }
        }        
    }
}
