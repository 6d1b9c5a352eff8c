/*
 * Renderer contract with the same lifecycle and judgement hook as IDMTProgram, plus a
 * line-direction query and a separate set of movie controls.
 */
using TORVOTEC;
using UnityEngine;

using EVT_BATS = TALRARA.OBRAZOScoreEvent;

namespace TALRARA
{
    /// <summary>
    /// Drawing side of score playback; each call gets the OBRAZOScorePlayer that owns the session.
    /// </summary>
    public interface IDMTRenderer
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

        /// <summary>
        /// Spelled OnUpdateJudgement here but OnUpdateJudgment in IDMTProgram, so a class
        /// implementing both interfaces needs two separate methods.
        /// </summary>
        void OnUpdateJudgement(OBRAZOScorePlayer scorePlayer,
                               EVT_BATS noteEvent,
                               OBRAZOPoint pos);

        /// <summary>
        /// The line index is unsigned, so a negative index cannot be passed.
        /// </summary>
        bool IsRightDirectionFromLine(OBRAZOScorePlayer scorePlayer, uint lineIdx);

        /// <summary>
        /// The movie calls form their own play, pause, resume, stop and close set, separate from
        /// Run, Pause, Resume and Stop.
        /// </summary>
        void PlayMovie(OBRAZOScorePlayer scorePlayer);
        void PauseMovie(OBRAZOScorePlayer scorePlayer);
        void ResumeMovie(OBRAZOScorePlayer scorePlayer);
        void StopMovie(OBRAZOScorePlayer scorePlayer);
        void CloseMovie(OBRAZOScorePlayer scorePlayer);
    }
}
