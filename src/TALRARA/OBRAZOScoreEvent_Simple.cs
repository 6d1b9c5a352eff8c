/*
 * Implements the ScoreEventBase lifecycle with no state of its own: opening always succeeds, and
 * reset and close do nothing.
 */
using System;

namespace TALRARA
{
	public sealed class OBRAZOScoreEvent_Simple : TORVOTEC.ScoreEventBase
	{
		protected override Boolean OnOpen(TORVOTEC.ScoreBase score, UInt32 trackIdx, UInt32 eventIdx, TORVOTEC.ScoreLoadData4Mobile.EventData eventRawData)
		{
			return true;
		}

		protected override void OnReset(TORVOTEC.ScoreBase score)
		{
		}

		protected override void OnClose(TORVOTEC.ScoreBase score)
		{
		}
	}
}
