using System.IO;
using System.Text;

namespace Game.Tests
{
	/// Writes a chart in the binary layout that TORVOTEC.ScoreLoadDataBytesParser4Mobile reads:
	/// signature, header offset, instruments, 32 tracks, then the header.
	public static class ChartWriter
	{
		public const byte NOTE = 1, TEMPO = 3;

		/// One event: track index, tick, type (NOTE/TEMPO) and its 8-byte payload.
		public struct Event
		{
			public byte Track; public uint Tick; public byte Type; public byte[] Payload;
			public Event(byte track, uint tick, byte type, byte[] payload) { Track = track; Tick = tick; Type = type; Payload = payload; }
		}

		public static byte[] Note(ushort insNo, byte attribute, ushort duration, byte velocity = 127, byte pan = 64)
		{
			return new byte[] { (byte)insNo, (byte)(insNo >> 8), velocity, pan, attribute, (byte)duration, (byte)(duration >> 8), 0 };
		}
		public static byte[] Tempo(float bpm) { byte[] p = new byte[8]; System.BitConverter.GetBytes(bpm).CopyTo(p, 0); return p; }

		/// instruments[i] is instrument number i+1's file name. TPM is 192; there are always 32 tracks.
		public static byte[] Write(float tempo, uint endTick, float playTime, string[] instruments, params Event[] events)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(0u);
			w.Write(0u); // header offset, set below
			for (int i = 0; i < instruments.Length; i++) {
				w.Write((ushort)(i + 1));
				w.Write((byte)0);
				byte[] name = new byte[64];
				Encoding.ASCII.GetBytes(instruments[i]).CopyTo(name, 0);
				w.Write(name);
			}
			for (byte t = 0; t < 32; t++) {
				w.Write(new byte[70]);
				long countPos = ms.Position;
				uint count = 0;
				w.Write(0u);
				foreach (Event e in events) {
					if (e.Track != t) continue;
					w.Write(e.Tick); w.Write(e.Type); w.Write(e.Payload);
					count++;
				}
				long end = ms.Position;
				ms.Position = countPos; w.Write(count); ms.Position = end;
			}
			uint header = (uint)ms.Position;
			w.Write((ushort)instruments.Length); w.Write((ushort)32); w.Write((ushort)192);
			w.Write(tempo); w.Write(endTick); w.Write(playTime); w.Write(endTick); w.Write(0u);
			ms.Position = 4; w.Write(header);
			return ms.ToArray();
		}
	}
}
