using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.Threading;
using Game.Tests;
using TALRARA;
using UnityEngine;
using Xunit;
using static TestGame;

// A play from quick play's pattern popup through IngameScene to ResultScene, on the server stand-in.
public class PlayFromMenuTests
{
	static readonly string[] Played = { "angel", "rayof" };

	/// The charts that the server stand-in hands out for the played songs (stubs/server/pt/<name>/<name>_<lines>_1.bytes):
	/// 120 BPM, 20 taps every half second from 2 s, lane after lane, on the song's BGM and one key sound; 14 s.
	static byte[] SongChart(int lines)
	{
		var events = new List<ChartWriter.Event> {
			new ChartWriter.Event(16, 0, ChartWriter.TEMPO, ChartWriter.Tempo(120f)),
			new ChartWriter.Event(19, 0, ChartWriter.NOTE, ChartWriter.Note(1, 150, 6)) };
		for (int i = 0; i < 20; i++)
			events.Add(new ChartWriter.Event((byte)(i % lines), (uint)(192 + i * 48), ChartWriter.NOTE, ChartWriter.Note(2, 0, 6)));
		return ChartWriter.Write(120f, 1344, 14f, new[] { "bgm.ogg", "key.ogg" }, events.ToArray());
	}

	/// WRITE_CHARTS=1 writes the charts anew, and adds the instruments they name to the songs' packs
	/// (bgm.ogg: the song's own audio; key.ogg: a short sound of the game).
	[Fact]
	public void ShippedSongChartsAreWritten()
	{
		string server = Path.Combine(Root, "stubs", "server");
		foreach (string name in Played)
			foreach (int lines in new[] { 3, 4 })
			{
				string path = Path.Combine(server, "pt", name, name + "_" + lines + "_1.bytes");
				if (Environment.GetEnvironmentVariable("WRITE_CHARTS") == "1")
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, SongChart(lines));
				}
				Assert.Equal(SongChart(lines), File.ReadAllBytes(path));
			}
		if (Environment.GetEnvironmentVariable("WRITE_CHARTS") != "1") return;
		foreach (string name in Played)
		{
			string pack = Path.Combine(server, "disc", name + ".fpk");
			var entries = new Dictionary<string, byte[]>();
			using (var fs = File.OpenRead(pack))
			using (var tar = new TarReader(fs))
				for (TarEntry e; (e = tar.GetNextEntry()) != null;)
				{
					var ms = new MemoryStream();
					e.DataStream?.CopyTo(ms);
					entries[e.Name] = ms.ToArray();
				}
			entries["bgm.ogg"] = entries[name + ".a.ogg"];
			entries["key.ogg"] = File.ReadAllBytes(Path.Combine(Root, "src", "StreamingAssets", "sfx", "com_btn_ok_1.ogg"));
			using (var fs = File.Create(pack))
			using (var tar = new TarWriter(fs, TarEntryFormat.Ustar))
				foreach (var kv in entries)
					tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, kv.Key) { DataStream = new MemoryStream(kv.Value), ModificationTime = DateTimeOffset.UnixEpoch });
		}
	}

	/// Song 1's Original 3-line chart from its pattern popup: the chart from the server stand-in, the song's pack
	/// (from the server) for the key sounds, a scripted play that leaves notes 2 and 7 untouched, then the result.
	[Fact]
	public void ScriptedPlaySendsItsCountsAndItsRecordIsReadBack()
	{
		try
		{
			QuickPlaySceneTests.Boot();
			// As the login registers the note skin atlas it downloads.
			UIDlcSprite.RegistDlcAtlas("d_nk01", 1, "r/atlas/d_nk01.unity3d", UIDlcSprite.MANAGE_TYPE.Unmanaged, null);
			DiscInfo disc = TDM.DiscStock[1];
			Directory.CreateDirectory(Path.GetDirectoryName(disc.InstallPathFull));
			File.Copy(Path.Combine(Root, "stubs", "server", "disc", "angel.fpk"), disc.InstallPathFull, true);
			File.Copy(Path.Combine(Root, "stubs", "server", "disc", "angel.webm"), disc.BgaPathFull, true);
			Directory.CreateDirectory(Path.GetDirectoryName(disc.FullEyecatchPathFull));
			File.Copy(Path.Combine(Root, "stubs", "server", "cdn.example", "dmq", "viewImg", "eye", "angel.png"), disc.FullEyecatchPathFull, true);

			Prototype.BuildQuickPlayPages();
			Prototype.BuildPlayLayout();
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUICK_PLAY && SceneManager.IsStated);
			var quickPlay = (QuickPlayScene)SceneManager.GetCurrentScene();
			QuickPlayPatternPopup popup = quickPlay.LD.Config.PatternPopup;
			quickPlay.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, quickPlay.LD.Config.Pages[0].MiniEyecatches[0].Button.gameObject);
			Frames(() => popup.IsOpened);
			quickPlay.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, popup.BtnPlayGame[0]);
			ClockFrames(() => SceneManager.GetCurrentScene() is IngameScene s && s.GetPlayer() != null && s.GetPlayer().State == TORVOTEC.ScorePlayerBase.STATE.Playing);

			// The play on the score clock: each touched note a frame or two before its time, at its place.
			OBRAZOScorePlayer player = ((IngameScene)SceneManager.GetCurrentScene()).GetPlayer();
			var done = new HashSet<int> { 2, 7 };
			for (int f = 0; f < 1800 && !(SceneManager.GetCurrentScene() is ResultScene); f++)
			{
				var touches = new List<Touch>();
				for (int i = 0; SceneManager.GetCurrentScene() is IngameScene && i < player.NoteEvents.Count; i++)
				{
					OBRAZOScoreEvent note = player.NoteEvents[i];
					if (done.Contains(i) || player.TimeSection.CalcTickToTime(note.Tick) - player.CurCalibrationMsTime > 40) continue;
					done.Add(i);
					touches.Add(new Touch(i, new Vector2(note.RealPosition.x, Screen.height - note.RealPosition.y), TouchPhase.Began));
				}
				Input.SetTouches(touches.ToArray());
				Thread.Sleep(16);
				PlayerLoop.RunFrame(1f / 60);
			}
			var result = (ResultScene)SceneManager.GetCurrentScene();
			ClockFrames(() => result.LD.ResultData != null);

			// What ResultScene sent: 18 hits and the 2 untouched notes. The server stand-in's score and class come
			// from those counts (hits rate 0.01 for MAX1, 0.1 a step above; 10 a combo, 100 a lucky note).
			PlayData d = result.LD.PlayData;
			double rate = 0;
			uint hits = 0;
			for (int k = 2; k < 13; k++) { rate += d.JudgementCnt[k] * (k == 2 ? 0.01 : (k - 2) * 0.1); hits += d.JudgementCnt[k]; }
			Assert.Equal((2u, 18u), (d.JudgementCnt[OBRAZODefine.ENUM_JUDGEMENT_BREAK], hits));
			uint score = (uint)((int)(rate * 1000) + d.MaxCombo * 10 + d.LuckyCnt * 100);
			Assert.Equal(score, result.LD.ResultData.ScoreCurrent);
			Assert.Equal(ClassTable.GetClass((float)(rate / 20)), result.LD.ResultData.ClassCurrent);
			Assert.True(result.LD.ResultData.IsNewRecord);

			// The record, as the pattern popup reads it.
			RecordData record = TDM.My.RecordCollection.GetRecord(1, DiscInfo.PATTERN_TYPE._3_1);
			Assert.Equal((true, score, result.LD.ResultData.ClassCurrent), (record.WasRecorded, record.Score, record.Class));
			Assert.False(TDM.My.RecordCollection.GetRecord(1, DiscInfo.PATTERN_TYPE._4_1).WasRecorded);
		}
		finally
		{
			End();
		}
	}
}
