/*
 * Constant tables and the configuration contract shared by score playback. OBRAZODefine groups
 * effect enums, judgement grades, timeline and track ids, note-type and note-attribute codes, and
 * drag-note sizes. IDMTConfig exposes tuning arrays, the game rectangle with indexed paddings,
 * timeline start and end positions, measure and combo counts, touch distances and gauge limits. It
 * also shares the Open, Reset and Close lifecycle of the program and renderer contracts.
 */
using System;

using UnityEngine;

using EVT_BATS = TALRARA.OBRAZOScoreEvent;

namespace TALRARA
{
    public static class OBRAZODefine
    {
        /// <summary>
        /// Sentinel for no id; it lies outside every enum here, since each one starts at 0.
        /// </summary>
        public const int ENUM_INVALID_ID = -1;

        public enum EFFECT_BLINK
        {
            None,
            Blink,
            Blink2,
            Blind,
            /// <summary>
            /// MaxNum equals the count of real entries (4 here), so it can size an array or bound a
            /// loop; the same holds for the fade (5) and timeline (4) enums.
            /// </summary>
            MaxNum,
        }

        public enum EFFECT_FADE
        {
            None,
            FadeIn,
            FadeIn2,
            FadeOut,
            FadeOut2,
            MaxNum,
        }

        public enum EFFECT_TIMELINE
        {
            RL, // Right <- Left
            RR, // Right -> Right
            LL, // Left -> Left
            LR, // Left -> Right
            MaxNum,
        }

        /// <summary>
        /// MIN and NONE share 0, so a loop starting at MIN begins with the no-judgement grade.
        /// </summary>
        public const byte ENUM_JUDGEMENT_MIN   =  0; // 0

        public const byte ENUM_JUDGEMENT_NONE  =  0;
        public const byte ENUM_JUDGEMENT_BREAK =  1;
        public const byte ENUM_JUDGEMENT_MAX1  =  2;
        public const byte ENUM_JUDGEMENT_MAX10 =  3;
        public const byte ENUM_JUDGEMENT_MAX20 =  4;
        public const byte ENUM_JUDGEMENT_MAX30 =  5;
        public const byte ENUM_JUDGEMENT_MAX40 =  6;
        public const byte ENUM_JUDGEMENT_MAX50 =  7;
        public const byte ENUM_JUDGEMENT_MAX60 =  8;
        public const byte ENUM_JUDGEMENT_MAX70 =  9;
        public const byte ENUM_JUDGEMENT_MAX80 = 10;
        public const byte ENUM_JUDGEMENT_MAX90 = 11;
        public const byte ENUM_JUDGEMENT_MAX100= 12;
        /// <summary>
        /// TOTAL is 13, one past MAX100 (12), so it counts grades 0 to 12 and can size a per-grade
        /// array.
        /// </summary>
        public const byte ENUM_JUDGEMENT_TOTAL = 13;

        /// <summary>
        /// Byte flag: 0 means off and 1 means on.
        /// </summary>
        public const byte ENUM_SEMIAUTO_NONE   = 0;
        public const byte ENUM_SEMIAUTO_ENABLE = 1;

        public const int  DJ_LEVEL_TOTAL       = 100;
        public const string DJ_PREFIX          = "DJ.";

        // TimeLine ID
        public const int ENUM_TIMELINE_UP      = 0; // -->
        public const int ENUM_TIMELINE_DOWN    = 1; // <--
        /// <summary>
        /// Two timelines, with ids 0 and 1.
        /// </summary>
        public const int ENUM_TIMELINE_MAX_NUM = 2;

        // ScoreAttribute ID
        public const int ENUM_SCORE_PLAY_TRACK_START      =  0;
        /// <summary>
        /// Play tracks run from 0 to 3 inclusive, which is four tracks and matches the four-line
        /// count; attribute tracks follow at 4 to 7.
        /// </summary>
        public const int ENUM_SCORE_PLAY_TRACK_END        =  3;

        public const int ENUM_SCORE_ATTR_TRACK_START      =  4;
        public const int ENUM_SCORE_ATTR_TRACK_END        =  7;

        public const int ENUM_SCORE_PLAY_TRACK_COUNT_2LINE=  2;
        public const int ENUM_SCORE_PLAY_TRACK_COUNT_3LINE=  3;
        public const int ENUM_SCORE_PLAY_TRACK_COUNT_4LINE=  4;

        /// <summary>
        /// The notify and speed tracks (17, 18 and 19) sit above the attribute range of 4 to 7.
        /// </summary>
        public const int ENUM_NOTIFY_MOVIE_PLAY_TRACK     = 17;
        public const int ENUM_NOTIFY_2TRACK_PLAY_TRACK    = 19;

        public const int ENUM_ATTR_SPEED_TRACK            = 18;
        public const int ENUM_ATTR_SPEED_DEFAULT          =  1;

        // Note Type:
        public const int ENUM_NOTETYPE_DEFAULT             = 0;
        public const int ENUM_NOTETYPE_PRESS               = 1;
        public const int ENUM_NOTETYPE_ONEPOINT            = 2;
        public const int ENUM_NOTETYPE_HOLD                = 3;
        public const int ENUM_NOTETYPE_DRAG                = 4;
        public const int ENUM_NOTETYPE_FORCED_FRONT_ONEPOINT= 5;
        public const int ENUM_NOTETYPE_FORCED_FRONT_HOLD    = 6;
        public const int ENUM_NOTETYPE_FORCED_REAR_ONEPOINT = 7;
        public const int ENUM_NOTETYPE_FORCED_REAR_HOLD     = 8;
        public const int ENUM_NOTETYPE_MAX_NUM              = 9;

        /// <summary>
        /// Equal to MAX_NUM, one past the last real type (8), so it never matches a real note type.
        /// </summary>
        public const int ENUM_NOTETYPE_NONE                 = 9; // !!! Max값

        // Note Attribute:
        public const int ENUM_NOTEATTR_DEFAULT             =   0;
        /// <summary>
        /// Note attributes are sparse codes rather than a dense range, so they cannot index an
        /// array directly; for example, HOLD is 12 while ONEPOINT_START is 10.
        /// </summary>
        public const int ENUM_NOTEATTR_PRESS_START         =   5;
        public const int ENUM_NOTEATTR_PRESS_END           =   6;
        public const int ENUM_NOTEATTR_HOLD                =  12;

        public const int ENUM_NOTEATTR_ONEPOINT_START      =  10;
        public const int ENUM_NOTEATTR_ONEPOINT_END        =  11;
        /// <summary>
        /// Forced-front codes sit in the 50s and forced-rear codes in the 60s, with START, END and
        /// HOLD as a last digit of 0, 1 and 2.
        /// </summary>
        public const int ENUM_NOTEATTR_FORCED_FRONT_ONEPOINT_START      =  50;
        public const int ENUM_NOTEATTR_FORCED_FRONT_ONEPOINT_END        =  51;
        public const int ENUM_NOTEATTR_FORCED_FRONT_HOLD                =  52;
        public const int ENUM_NOTEATTR_FORCED_REAR_ONEPOINT_START       =  60;
        public const int ENUM_NOTEATTR_FORCED_REAR_ONEPOINT_END         =  61;
        public const int ENUM_NOTEATTR_FORCED_REAR_HOLD                 =  62;

        public const int ENUM_NOTEATTR_MOVIE_PLAY          = 100;
        public const int ENUM_NOTEATTR_2TRACK_PLAY         = 150;

        /// <summary>
        /// NONE, FRONT and REAR take 0 to 2, and MAX_NUM (3) is their count.
        /// </summary>
        public const int ENUM_FORCED_TOUCH_NONE   = 0;
        public const int ENUM_FORCED_TOUCH_FRONT  = 1;
        public const int ENUM_FORCED_TOUCH_REAR   = 2;
        public const int ENUM_FORCED_TOUCH_MAX_NUM= 3;

        /// <summary>
        /// Derived sizes: 128 notes give POS_TOTAL of 256, and POS_TOTALHALF shifts that right by
        /// one bit, back to 128.
        /// </summary>
        public const int ENUM_DRAGNOTE_TOTAL       = 128;
        public const int ENUM_DRAGNOTE_POS_TOTAL   = ENUM_DRAGNOTE_TOTAL * 2;
        public const int ENUM_DRAGNOTE_POS_TOTALHALF = ENUM_DRAGNOTE_POS_TOTAL >> 1;
    }

    /// <summary>
    /// Implementers supply every value here; Open, Reset and Close mirror the program and renderer
    /// lifecycles, each receiving the owning score player.
    /// </summary>
    public interface IDMTConfig
    {
        int[]  JUDGE_SCORE          { get; }
        float[]LIFEGAUGE            { get; }
        float[]FEVERGAUGE           { get; }
        int[]  JUDGEMENT_MSTIME_DELTA {get;}
        float[]JUDGEMENT_RATE       { get; }

        OBRAZORect GAME_RECT           { get; }
        /// <summary>
        /// Each padding getter takes an int index n, and the range n covers is left to the
        /// implementer.
        /// </summary>
        int GetGameRectPaddingTop(int n);
        int GetGameRectPaddingCenterUp(int n);
        int GetGameRectPaddingCenterDown(int n);
        int GetGameRectPaddingBottom(int n);

        float TIMELINE_LR_START     { get; }
        float TIMELINE_LR_END       { get; }
        float TIMELINE_RL_START     { get; }
        float TIMELINE_RL_END       { get; }

        uint SPEED1_MEASURE_COUNT   { get; }
        uint SPEED2_MEASURE_COUNT   { get; }
        uint DEFAULT_MEASURE        { get; }
        uint BEAT_PER_COMBO         { get; }
        uint LONG_NO_BREAK          { get; }

        uint FRONT_TOUCH_DISTANCE   { get; }
        uint BACK_TOUCH_DISTANCE    { get; }

        uint DEFAULT_DRAG_ATTR      { get; }

        float LIFE_MAX              { get; }
        uint FEVER_MS               { get; }
        float FEVER_COUNT           { get; }

        void Open(OBRAZOScorePlayer scorePlayer);
        void Reset(OBRAZOScorePlayer scorePlayer);
        void Close(OBRAZOScorePlayer scorePlayer);
    }
}
