using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using Game.Tests;
using Xunit;

// A play from quick play's pattern popup through IngameScene to ResultScene, on the server stand-in.
public class PlayFromMenuTests
{
	static string Root()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
			dir = dir.Parent;
		return dir.FullName;
	}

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
		string server = Path.Combine(Root(), "stubs", "server");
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
			entries["key.ogg"] = File.ReadAllBytes(Path.Combine(Root(), "src", "StreamingAssets", "sfx", "com_btn_ok_1.ogg"));
			using (var fs = File.Create(pack))
			using (var tar = new TarWriter(fs, TarEntryFormat.Ustar))
				foreach (var kv in entries)
					tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, kv.Key) { DataStream = new MemoryStream(kv.Value), ModificationTime = DateTimeOffset.UnixEpoch });
		}
	}
}
