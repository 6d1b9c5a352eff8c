namespace TALRARA
{
    public abstract class OBRAZOScore : TORVOTEC.ScoreBase
    {
        protected OBRAZOScore()
        {
            // nop
        }

        /// <summary>
        /// Note events are created as OBRAZOScoreEvent.
        /// </summary>
        protected override TORVOTEC.ScoreEventBase OnAllocNoteEvent()
        {
            return new OBRAZOScoreEvent();
        }

        /// <summary>
        /// All other events use the simpler OBRAZOScoreEvent_Simple.
        /// </summary>
        protected override TORVOTEC.ScoreEventBase OnAllocEtcEvent()
        {
            return new OBRAZOScoreEvent_Simple();
        }
    }
}
