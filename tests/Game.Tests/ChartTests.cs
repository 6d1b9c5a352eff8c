/*
 * Builds a tiny chart with ChartWriter and checks what ScoreLoadDataBytesParser4Mobile.Parse makes
 * of it: the header, the instrument list and the events kept per track.
 */
using TORVOTEC;
using Xunit;
using static Game.Tests.ChartWriter;

namespace Game.Tests
{
	public class ChartTests
	{
		[Fact]
		public void ParseReturnsHeaderInstrumentsAndEvents()
		{
			byte[] bytes = Write(120f, 768, 8f, new[] { "BGM.ogg", "kick.ogg" },
				new Event(0, 192, NOTE, Note(2, 0, 6)), new Event(0, 384, NOTE, Note(2, 12, 96)),
				new Event(1, 288, NOTE, Note(2, 0, 6, 100, 32)),
				new Event(8, 0, NOTE, Note(2, 0, 6)), // sound tracks keep nothing, but the reader must step over it
				new Event(16, 0, TEMPO, Tempo(120f)),
				new Event(19, 0, NOTE, Note(1, 150, 6)));

			ScoreLoadData4Mobile d = ScoreLoadDataBytesParser4Mobile.Parse(bytes, "tiny", 0, null);

			// TPM 192 and TrackCnt 32 are the values ChartWriter always writes, and InsCount 2 is
			// the two instrument names passed in.
			Assert.Equal((120f, (ushort)192, (ushort)2, 768u, 8f, (byte)32),
				(d.Header.Tempo, d.Header.TPM, d.Header.InsCount, d.Header.EndTick, d.Header.PlayTime, d.Header.TrackCnt));
			// Names come back lower-cased ("BGM.ogg" reads as "bgm.ogg"), and instrument numbers
			// start at 1.
			Assert.Equal((1, "bgm.ogg"), (d.Instruments[0].InsNo, d.Instruments[0].Name));
			Assert.Equal((2, "kick.ogg"), (d.Instruments[1].InsNo, d.Instruments[1].Name));

			Assert.Equal(2, d.Tracks[0].EventUsageCount);
			var hold = d.Tracks[0].Events[1];
			Assert.Equal((384u, ScoreDefine4Mobile.EVENT_TYPE.Default, (ushort)2, (byte)12, (ushort)96),
				(hold.Tick, hold.Type, hold.InsNo, hold.Attribute, hold.Duration));
			var tap = d.Tracks[1].Events[0];
			Assert.Equal((288u, (byte)100, (byte)32), (tap.Tick, tap.Velocity, tap.Pan));
			// Track 19's event below is found only if the reader stepped exactly over track 8's
			// 13-byte event (4 tick, 1 type, 8 payload).
			Assert.Null(d.Tracks[8].Events);
			Assert.Equal((ScoreDefine4Mobile.EVENT_TYPE.Tempo, 120f), (d.Tracks[16].Events[0].Type, d.Tracks[16].Events[0].Tempo));
			Assert.Equal((1, (ushort)1, (byte)150), (d.Tracks[19].EventUsageCount, d.Tracks[19].Events[0].InsNo, d.Tracks[19].Events[0].Attribute));
		}
	}
}
