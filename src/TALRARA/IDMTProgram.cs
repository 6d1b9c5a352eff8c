/*
 * Lifecycle contract for a score program driven by OBRAZOScorePlayer: open, reset and close; a
 * Waiting check given the player's wait state; run, pause, resume and stop; and a hook that
 * receives each judgement update for a note event at a point.
 */
using TORVOTEC;
using UnityEngine;

using EVT_BATS = TALRARA.OBRAZOScoreEvent;

namespace TALRARA
{
    public interface IDMTProgram
    {
        void Open(OBRAZOScorePlayer scorePlayer);
        void Reset(OBRAZOScorePlayer scorePlayer);
        void Close(OBRAZOScorePlayer scorePlayer);

        bool Waiting(OBRAZOScorePlayer scorePlayer,
                     ScorePlayerBase.WAIT_STATE waitState);
        void Run(OBRAZOScorePlayer scorePlayer);
        void Pause(OBRAZOScorePlayer scorePlayer);
        void Resume(OBRAZOScorePlayer scorePlayer);
        void Stop(OBRAZOScorePlayer scorePlayer);

        void OnUpdateJudgment(OBRAZOScorePlayer scorePlayer,
                              EVT_BATS noteEvent,
                              OBRAZOPoint obrazoPos);
    }
}
