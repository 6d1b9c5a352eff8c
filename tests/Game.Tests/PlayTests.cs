using System.Collections.Generic;
using System.IO;
using TALRARA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The shipped chart played through OBRAZOScorePlayer with DMQProgram and DMQInput, joined as IngameScene
	// joins them, on the score clock; the script touches chosen notes through UnityEngine.Input.
	public class PlayTests
	{
		static string TinyPath { get { return Path.Combine(TestGame.Root, "stubs", "server", "charts", "tiny.bytes"); } }

		/// Plays the chart until its end or game over, touching the notes whose index is in touched a frame or
		/// two before their time, at their place on the screen.
		static OBRAZOScorePlayer Play(ICollection<int> touched, float lifePlus)
		{
			PlayerLoop.Reset();
			new GameObject("Prototype").AddComponent<CoroutineTaskManager>();
			NFL.Open(typeof(NFLU));
			LLAudio.StartUp(false, Debug.Log, Debug.LogWarning, Debug.LogError);
			var config = new GameObject("obrazoConfig").AddComponent<OBRAZOUnityConfig>();
			var program = new DMQProgram();
			// No lucky notes, fever, shield or refill: only the judgements move the counts and the life.
			program.SetupStatus(false, 0, 0, 0f, 0, 2, 0f, lifePlus, 0f, false);
			var score = new OBRAZOUnityScore();
			score.DisableBgm = score.DisableKeySound = true;
			var player = new OBRAZOScorePlayer(score, config, null, program, new DMQInput());
			player.Open(TORVOTEC.ScoreLoadDataBytesParser4Mobile.Parse(File.ReadAllBytes(TinyPath), "tiny", 3, TinyPath));
			for (int i = 0; i < 100 && player.Waiting(); i++) PlayerLoop.RunFrame(1f / 60);
			player.Play(0);

			TestGame.TouchNotes(player, touched.Contains, () => player.End || player.Gameover, () => player.Update(true));
			return player;
		}

		[Fact]
		public void TouchedNotesScoreAndUntouchedBreakTheCombo()
		{
			// Notes 2 and 5 (lane 2 at 3.0 s, lane 1 at 5.5 s) are left untouched.
			OBRAZOScorePlayer player = Play(new[] { 0, 1, 3, 4, 6, 7 }, 0f);
			PlayData d = ((DMQProgram)player.Program).CurrentPlayData;

			Assert.Equal((4u, 8u), (player.PlayTrackCnt, player.NoteCount));
			Assert.True(player.End);
			Assert.False(player.Gameover);
			Assert.Equal((2u, 6u, 8u), (d.JudgementCnt[OBRAZODefine.ENUM_JUDGEMENT_BREAK], d.JudgementCnt[OBRAZODefine.ENUM_JUDGEMENT_MAX100], d.JudgementAllCnt));
			Assert.Equal((2u, 2u, 600u), (d.MaxCombo, d.CurCombo, d.PlainScore));
			// 100, 100, 90 (BREAK -10), 91, 92, 82, 83, 84 (each hit +1).
			Assert.Equal(84f, d.LifeGauge);
			Assert.Equal(0.75f, d.Accuracy);
			Assert.Equal(0, PlayerLoop.ExceptionCount);
		}

		[Fact]
		public void LifeRunsOutAtTheThirdBreak()
		{
			// Life 100-70 = 30: three BREAKs of -10 end the play; later notes no longer count.
			OBRAZOScorePlayer player = Play(new int[0], -70f);
			PlayData d = ((DMQProgram)player.Program).CurrentPlayData;

			Assert.True(player.Gameover);
			Assert.False(player.End);
			Assert.Equal((3u, 3u), (d.JudgementCnt[OBRAZODefine.ENUM_JUDGEMENT_BREAK], d.JudgementAllCnt));
			Assert.Equal((0u, 0f), (d.MaxCombo, d.LifeGauge));
			Assert.Equal(0, PlayerLoop.ExceptionCount);
		}
	}
}
