/*
 * Drives the pack reader, the audio layer and BgmPlayer on real files. The first test writes a
 * ustar tar as disc/packtest.fpk in the cache folder and sets up fpack and NFL. It then opens the
 * pack through a DiscInfo, reads its entries through NFL and opens one through LLAudio's fpk URI,
 * closing the pack and NFL in finally. The second test copies the half-second sound into the test
 * folder and follows it from playing to stopped, calling BgmPlayer.Update before each IsPlaying
 * check.
 */
using System;
using System.IO;
using System.Formats.Tar;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Packs (fpack), sound (simpleal through LLAudio) and BgmPlayer, through the game's own code.
public class PackAndSoundTests
{
	// A placeholder sound of the game (0.5 s by its last granule).
	static readonly string ShortOgg = Path.Combine(TestGame.Root, "src", "StreamingAssets", "sfx", "com_start.ogg");

	[Fact]
	public void PackEntryIsReadThroughDiscInfoAndNfl()
	{
		TestGame.Fresh();
		string cache = Application.temporaryCachePath;
		Directory.CreateDirectory(Path.Combine(cache, "disc"));
		using (var fs = File.Create(Path.Combine(cache, "disc", "packtest.fpk")))
		using (var tar = new TarWriter(fs, TarEntryFormat.Ustar))
		{
			var e = new UstarTarEntry(TarEntryType.RegularFile, "lyrics.txt");
			e.DataStream = new MemoryStream(Encoding.UTF8.GetBytes("la la la"));
			tar.WriteEntry(e);
			tar.WriteEntry(ShortOgg, "packtest.a.ogg");
		}

		FPackForCS.fpack_initialize(4);
		NFL.Open(typeof(NFLU));
		var disc = new DiscInfo();
		disc.Open(1, "Pack Test", "", "", "", "", "", "", "", 0, 0);
		// The name comes from the server otherwise.
		typeof(DiscInfo).GetField("NameRaw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disc, "packtest");
		disc.OpenPack();
		try
		{
			Assert.True(disc.IsPackOpened);
			Assert.True(0 <= disc.PackId);

			// missing starts non-null, so the Null check below passes only if the callback ran and
			// handed back null for the absent entry.
			byte[] got = null, missing = new byte[1];
			NFL.Load((int)NFLU.PATH_T.FPack, (int)NFLU.RES_T.Bytes, disc.PackHostFolder + "lyrics.txt", r => got = r[0].Bytes);
			NFL.Load((int)NFLU.PATH_T.FPack, (int)NFLU.RES_T.Bytes, disc.PackHostFolder + "none.txt", r => missing = r[0].Bytes);
			Assert.Equal("la la la", Encoding.UTF8.GetString(got));
			Assert.Null(missing);

			// The audio stand-in reads the same pack through its fpk:// URI.
			LLAudio.StartUp(false, Debug.Log, Debug.LogWarning, Debug.LogError);
			LLAudio song = LLAudio.OpenOneshot(disc.PackUriHeader + "packtest.a.ogg", true);
			Assert.NotNull(song);
			song.Close();
		}
		finally
		{
			disc.ClosePack();
			NFL.Close();
		}
		// Closing the pack resets its id to -1, outside the 0-or-more range it had while open.
		Assert.Equal(-1, disc.PackId);
	}

	[Fact]
	public void BgmPlaysThenStopsAfterItsLength()
	{
		TestGame.Fresh();
		string dir = TestGame.Dir;
		File.Copy(ShortOgg, Path.Combine(dir, "short.ogg"));
		LLAudio.StartUp(false, Debug.Log, Debug.LogWarning, Debug.LogError);
		BgmPlayer.Destroy();
		BgmPlayer.Create(dir);
		try
		{
			Assert.Null(BgmPlayer.Play("missing.ogg", false, 1f));

			LLAudio bgm = BgmPlayer.Play("short.ogg", false, 1f);
			Assert.NotNull(bgm);
			Assert.Equal(101, LLAudio.GetState(bgm.Handle));
			BgmPlayer.Update();
			Assert.True(BgmPlayer.IsPlaying("short.ogg"));

			// 700 ms is past the clip's 0.5 s, so the stream has finished by the next check.
			Thread.Sleep(700);
			Assert.Equal(103, LLAudio.GetState(bgm.Handle));
			BgmPlayer.Update();
			Assert.False(BgmPlayer.IsPlaying("short.ogg"));
		}
		finally
		{
			BgmPlayer.Destroy();
		}
	}
}
