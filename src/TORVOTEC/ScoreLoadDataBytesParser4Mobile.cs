/*
 * Decodes the binary score format into the shared ScoreLoadData4Mobile instance. Parse reads an
 * 8-byte preamble whose second word is the offset of the header block, and reads the header there.
 * It then returns to byte 8 to read instrument records, followed by track records of fixed-size
 * events. One counter, running across all tracks, numbers the stored events and indexes the event
 * pool.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace TORVOTEC
{

//------------------------------------------------------------------
// スコアデータの解析処理
public static class ScoreLoadDataBytesParser4Mobile {
	//--------------------------------------------
	public const int PT_EVTT_NONE   = 0;
	public const int PT_EVTT_NOTE   = 1;
	public const int PT_EVTT_VOLUME = 2;
	public const int PT_EVTT_TEMPO  = 3;
	public const int PT_EVTT_BEAT   = 4;
	public const int PT_EVTT_USER   = 5;
	static uint verAndSig;

	//--------------------------------------------
	// 楽器名称取得用バッファ
	static string insNameBuffer = new string(' ',64);

		//-------------------------------------------
		// Stream to Bytes
		public static byte[] ReadFully(Stream input)
		{
			// Copies in 16 KB chunks until Read returns 0, so streams of unknown length work, and
			// the result is sized to the bytes actually read.
			byte[] buffer = new byte[ 16*1024 ];
			using (MemoryStream ms = new MemoryStream()) {
				int read;
				while ((read = input.Read(buffer ,0 ,buffer.Length)) > 0) {
					ms.Write(buffer , 0 , read);
				}
				return ms.ToArray();
			}
		}

	//-------------------------------------------
	// 解析処理
	public static ScoreLoadData4Mobile Parse( byte[] buffer ,string name ,int pathType, string subPath ) {
		ScoreLoadData4Mobile scoreLoadData = ScoreLoadData4Mobile.Create( name, pathType, subPath);
		if(scoreLoadData == null) {
			throw new Exception( string.Format( "ERROR: ScoreLoadData4Mobile create failed !" ) );
		}

		//-------------------------
		// バイナリ解析
		BinaryReader reader = new BinaryReader( new MemoryStream( buffer ) );
		reader.BaseStream.Seek(0, SeekOrigin.Begin);
	
		verAndSig = 0;
		verAndSig = reader.ReadUInt32();

		// BinaryReader reads little-endian, so the preamble is two uint32 values and bufferPos is
		// 8, where the instrument records begin.
		uint bufferPosODataPos = reader.ReadUInt32();
		uint bufferPos = (uint)reader.BaseStream.Position;
		reader.BaseStream.Seek(bufferPosODataPos, SeekOrigin.Begin);

		//-------------------------
		// header : O
		ushort  ofsh_InsCount	    = 0;
		byte    ofsh_TrackCount	    = 0;
		ushort  ofsh_Tpm	        = 0;
		float   ofsh_Tempo          = 0.0f;
		uint    ofsh_TotalTick      = 0;
		float   ofsh_PlayTime       = 0.0f;	// 実際に使われているパート全ての、最終演奏時間
		uint    ofsh_EndTick        = 0;
		uint    ofsh_MdataBufferPos = 0;

		ofsh_InsCount	          = reader.ReadUInt16();
		// The track count is stored in 16 bits but truncated to a byte, so 300 would become 44.
		ofsh_TrackCount	          = (byte)reader.ReadUInt16();
		ofsh_Tpm	              = reader.ReadUInt16();
		ofsh_Tempo	              = reader.ReadSingle();
		ofsh_TotalTick	          = reader.ReadUInt32();
		ofsh_PlayTime	          = reader.ReadSingle();
		ofsh_EndTick	          = reader.ReadUInt32();
		ofsh_MdataBufferPos	      = reader.ReadUInt32();

		uint startTick = 0;

		ScoreLoadData4Mobile.HeaderData.Load( scoreLoadData,
			ofsh_Tempo,
			ofsh_Tpm,
			ofsh_InsCount,
			startTick, // Startティックはここではわからない
			ofsh_EndTick,
			ofsh_TotalTick,
			ofsh_PlayTime,
			ofsh_TrackCount);

		// 文字列変換用の定義
		Encoding encode = Encoding.ASCII;

		//-------------------------
		// instruments : I
		reader.BaseStream.Seek(bufferPos, SeekOrigin.Begin);
		byte dammy8;
		for (ushort insIdx = 0; insIdx < ofsh_InsCount; insIdx++)
		{
			ushort insNo;
			insNo = reader.ReadUInt16();
			// Each instrument record is 67 bytes: a uint16 number, one skipped byte and a 64-byte
			// ASCII name.
			dammy8 = reader.ReadByte();

			insNameBuffer = encode.GetString( reader.ReadBytes(64) );

			// The name is cut at the first NUL and lowercased, so "Piano\0..." becomes "piano". A
			// name with no NUL makes IndexOf return -1, and Substring throws.
			ScoreLoadData4Mobile.InstrumentData.Load( scoreLoadData, insIdx, insNo, insNameBuffer.Substring(0 , insNameBuffer.IndexOf('\0')).ToLower() );
		}
		
		//-------------------------
		// track_data : T
		ushort eventIndex = 0;
		uint offset;
		byte  evttype;
		ushort dammy16;
		ushort duration;

		for (byte trackIdx = 0; trackIdx < ofsh_TrackCount; trackIdx++)
		{
			// Each track record starts with 70 skipped bytes, then a uint32 event count truncated
			// to 16 bits.
			reader.BaseStream.Seek( ( 2 + 64 + 4 ), SeekOrigin.Current ); // skip trackSig . name[] . dammy32
			ushort eventCount = (ushort)reader.ReadUInt32();
			
			// trackIdx がマスター定義範囲内かチェック、データ確保とリセット
			bool canLoad = ScoreLoadData4Mobile.TrackData.Load( scoreLoadData, trackIdx );

			//-----------------------
			// event_data : E
			byte[] eventBytes;
			for( ushort eventIdx = 0; eventIdx < eventCount; ++eventIdx) {
				offset = reader.ReadUInt32();
				evttype = reader.ReadByte();
  				// Every event is 13 bytes: a uint32 tick, a type byte and 8 payload bytes. All
  				// three are read even when canLoad is false, so the stream stays aligned with the
  				// next record.
  				eventBytes = reader.ReadBytes( 8 ); 


				if( canLoad ) {
					switch ( evttype ) {
						// Default Event
						case PT_EVTT_NOTE:
							// BitConverter uses the machine's byte order, unlike BinaryReader. For
							// a note, bytes 0–1 go to InsNo, 2 to velocity, 3 to pan, 4 to
							// attribute and 5–6 to duration.
							dammy16  = System.BitConverter.ToUInt16( eventBytes , 0 );
							byte velocity = eventBytes[2];
							byte pan      = eventBytes[3];
							dammy8  = eventBytes[4];
							duration = System.BitConverter.ToUInt16( eventBytes, 5);

							ScoreLoadData4Mobile.EventData.LoadDefault( scoreLoadData ,trackIdx ,
							    eventIndex
							    ,offset
							    ,dammy16
							    ,velocity
							    ,pan
							    ,duration
							    ,dammy8
							    );
							eventIndex++;
							break;

						// Tempo event
						case PT_EVTT_TEMPO:
							float tempo  = System.BitConverter.ToSingle( eventBytes , 0 );

							ScoreLoadData4Mobile.EventData.LoadTempo( scoreLoadData ,trackIdx ,eventIndex
							    ,offset
							    ,tempo);
							eventIndex++;
							break;
						case PT_EVTT_VOLUME:
							byte volume      = eventBytes[0];
							ScoreLoadData4Mobile.EventData.LoadVolume( scoreLoadData ,trackIdx ,eventIndex
							    ,offset
							    ,volume);
							eventIndex++;
							break;
						// Beat events are accepted but not stored, and they take no event index.
						case PT_EVTT_BEAT:
							break;
						// Types 0 (NONE) and 5 (USER) have no case here, so like any unknown type
						// they abort the parse.
						default:
							throw new Exception( string.Format("ERROR: EVENT[{0}][{1}]({2}) = ???:type={3}",
								trackIdx,eventIdx, offset, evttype) );
					}
				}
			}
		}

		//-------------------------
		if(ofsh_PlayTime == 0)
		{
			throw new Exception( string.Format("ERROR: pt file export failed. buffer = {0}, bufferSize = {1}",
				buffer,buffer.Length) );
		}
		return scoreLoadData;
	}
}

}
