/*
 * Tracks touches per touch type and per track across frames, classifying each as a new press, a
 * slide onto a track, a hold or a release. Open takes one TrackInfo per play track from each
 * type's pool, and Close clears them. Each frame, Run moves the held presses into
 * beforePressingList, empties the track arrays and calls OnUpdate. Presses reported through
 * SetPress then consume matching entries, and UpdateLast turns what remains into PressEnd entries.
 * The queries read those arrays.
 */
using System;
using System.Collections.Generic;

namespace TALRARA
{
	public abstract class OBRAZOInputBase
	{
		protected TouchTypeInfo[] TouchTypes;

		/// <summary>
		/// pressMax needs at least touchTypeMax entries. pressMax[i] sizes type i's carry-over
		/// list, and each of its track arrays gets twice that room.
		/// </summary>
		public OBRAZOInputBase(int touchTypeMax, int[] pressMax)
		{
			TouchTypes = new TouchTypeInfo[touchTypeMax];
			for (var i = 0; i < touchTypeMax; i++)
			{
				TouchTypes[i] = new TouchTypeInfo(pressMax[i]);
			}
		}

		public int TouchTypeMaxCount { get { return TouchTypes.Length; } }

		public int TouchMaxCount(int touchType)
		{
			// Reports the capacity of the carry-over list, which is built with this type's
			// pressMax entry.
			return TouchTypes[touchType].beforePressingList.Capacity;
		}

		public void Open(OBRAZOScorePlayer scorePlayer)
		{
			for (var i = 0; i < TouchTypes.Length; ++i)
			{
				for (ulong j = 0; j < scorePlayer.PlayTrackCnt; ++j)
				{
					TouchTypes[i].tracks.Alloc();
				}
			}

			OnOpen(scorePlayer);
		}

		public void Reset(OBRAZOScorePlayer scorePlayer)
		{
			for (var t = 0; t < TouchTypes.Length; ++t)
			{
				var tti = TouchTypes[t];
				// Every track array is emptied, but beforePressingList is left as it is.
				for (var i = 0; i < tti.tracks.Count; ++i)
				{
					tti.tracks[i].SetEmpty();
				}
			}

			OnReset(scorePlayer);
		}

		public void Close(OBRAZOScorePlayer scorePlayer)
		{
			OnClose(scorePlayer);

			for (int i = 0; i < TouchTypes.Length; ++i)
			{
				TouchTypes[i].tracks.Clear();
			}
		}

		public void Run(OBRAZOScorePlayer scorePlayer)
		{
			for (var t = 0; t < TouchTypes.Length; ++t)
			{
				var tti = TouchTypes[t];
				tti.beforePressingList.Clear();
				for (var i = 0; i < tti.tracks.Count; ++i)
				{
					var ti = tti.tracks[i];
					// Only held presses carry over. Start, slide-in and end entries vanish at
					// SetEmpty, so each of those states is visible for one frame.
					for (var j = 0; j < ti.pressingArr.Count; ++j)
					{
						tti.beforePressingList.AddLast(ti.pressingArr[j]);
					}
					ti.SetEmpty();
				}
			}

			OnUpdate(scorePlayer);
		}

		public void UpdateLast(OBRAZOScorePlayer scorePlayer)
		{
			for (var i = 0; i < TouchTypes.Length; ++i)
			{
				// Each entry still here is a key that was held last frame but not reported through
				// SetPress since Run. It is ended on the track where it was held.
				for (var lln = TouchTypes[i].beforePressingList.First; lln != null; lln = lln.Next)
				{
					TouchTypes[i].tracks[(int)(lln.Value.trackIdx)].pressEndArr.Add(lln.Value);
				}
				TouchTypes[i].beforePressingList.Clear();
			}
		}

		public bool IsPressStart(int touchType, uint trackIdx) { return 0 != TouchTypes[touchType].tracks[(int)trackIdx].pressStartArr.Count; }
		public bool IsPressIn(int touchType, uint trackIdx) { return 0 != TouchTypes[touchType].tracks[(int)trackIdx].pressInArr.Count; }
		public bool IsPressing(int touchType, uint trackIdx) { return 0 != TouchTypes[touchType].tracks[(int)trackIdx].pressingArr.Count; }
		public bool IsPressEnd(int touchType, uint trackIdx) { return 0 != TouchTypes[touchType].tracks[(int)trackIdx].pressEndArr.Count; }

		protected FixedValueArray<Press> GetArray(int touchType, uint trackIdx, PRESS_STATE pressState)
		{
			switch (pressState)
			{
				case PRESS_STATE.PressStart: return TouchTypes[touchType].tracks[(int)trackIdx].pressStartArr;
				case PRESS_STATE.PressIn: return TouchTypes[touchType].tracks[(int)trackIdx].pressInArr;
				case PRESS_STATE.Pressing: return TouchTypes[touchType].tracks[(int)trackIdx].pressingArr;
				case PRESS_STATE.PressEnd: return TouchTypes[touchType].tracks[(int)trackIdx].pressEndArr;
			}
			// PRESS_STATE.None or any unlisted value yields null, so the queries below report
			// false or -1.
			return null;
		}

		public bool CheckBounds(int touchType, uint trackIdx, OBRAZOPoint centerPos, float radius, PRESS_STATE pressState)
		{
			var arr = GetArray(touchType, trackIdx, pressState);
			if (arr != null)
			{
				for (var i = 0; i < arr.Count; ++i)
				{
					// The test is inclusive: a press exactly radius away still counts.
					if ((arr[i].pos - centerPos).Length() <= radius)
					{
						return true;
					}
				}
			}

			return false;
		}

		public int GetTouchKeyFirst(int touchType, uint trackIdx, PRESS_STATE pressState)
		{
			var arr = GetArray(touchType, trackIdx, pressState);
			// Entries are stored in the order SetPress added them; -1 means there are none.
			return ((arr != null) && (0 < arr.Count)) ? arr[0].key : -1;
		}

		public int GetTouchKeyLast(int touchType, uint trackIdx, PRESS_STATE pressState)
		{
			var arr = GetArray(touchType, trackIdx, pressState);
			return ((arr != null) && (0 < arr.Count)) ? arr[arr.Count - 1].key : -1;
		}

		public bool IsExistTouchKey(int touchType, uint trackIdx, int touchKey, PRESS_STATE pressState)
		{
			var arr = GetArray(touchType, trackIdx, pressState);
			if (arr != null)
			{
				for (var i = 0; i < arr.Count; ++i)
				{
					if (arr[i].key == touchKey)
					{
						return true;
					}
				}
			}
			return false;
		}

		public PressResult SetPress(OBRAZOScorePlayer scorePlayer, int touchType, int key, OBRAZOPoint pressPos)
		{
			PressResult result;
			result.state = PRESS_STATE.None;
			result.trackIdx = uint.MaxValue;

			// A press whose y maps to no track is recorded nowhere and comes back with state None.
			bool hasTrack = scorePlayer.GetTrackIdx(pressPos.y, out result.trackIdx);
			if (!hasTrack) return result;

			var tti = TouchTypes[touchType];
			var ti = tti.tracks[(int)result.trackIdx];

			// このトラックで押された。押されているか判定入り。
			ti.pressingArr.Add(new Press(key, result.trackIdx, pressPos));

			result.state = PRESS_STATE.Pressing;

			// 前回のトラックで押されて＝離される判定入りのリストで走査
			var start = true;
			// Example for key 3: a press on track 0 with no carried entry gives PressStart. Next
			// frame on track 0 it gives Pressing, then on track 1 PressIn. Once it is no longer
			// reported, UpdateLast adds PressEnd on track 1.
			var lln = ((null != tti.beforePressingList) && (0 < tti.beforePressingList.Count)) ? tti.beforePressingList.First : null;
			while (lln != null)
			{
				// 押された！
				if (key == lln.Value.key)
				{
					// 押し始め(PressStart)ではない
					start = false;

					// つまり押されて＝離されでもなし
					if (lln.Value.trackIdx != result.trackIdx)
					{
						// 押し直しPressIn
						ti.pressInArr.Add(new Press(key, result.trackIdx, pressPos));
						result.state = PRESS_STATE.PressIn;
					}

					// 前回のトラックで押されて＝離される判定入りのリストから削除
					tti.beforePressingList.Remove(lln);
					// Removing the entry keeps UpdateLast from ending this key. As a result, a
					// track change leaves no PressEnd on the old track, and a second SetPress with
					// the same key in this frame counts as a new start.
					break;
				}

				lln = lln.Next;
			}

			// 押されて＝離されでもない判定入りリストに存在しなかった
			if (start)
			{
				// 押し始めたので押し始めPressStart
				ti.pressStartArr.Add(new Press(key, result.trackIdx, pressPos));
				// 押し直しPressIn（PressStartがTrueならPressIn）
				ti.pressInArr.Add(new Press(key, result.trackIdx, pressPos));
				// A fresh press is recorded as both PressStart and PressIn, so IsPressIn is also
				// true for new presses.
				result.state = PRESS_STATE.PressStart;
			}

			return result;
		}

		protected struct Press
		{
			public int key;
			public uint trackIdx;
			public OBRAZOPoint pos;
			public Press(int k, uint t, OBRAZOPoint p) { key = k; trackIdx = t; pos = p; }
		}

		/// <summary>
		/// There is one of these per touch type: a pool of per-track arrays plus the list of
		/// presses carried over from the previous frame.
		/// </summary>
		protected class TouchTypeInfo
		{
			public class TrackInfo
			{
				public TrackInfo(int pressMax)
				{
					pressStartArr = new FixedValueArray<Press>(pressMax);
					pressInArr = new FixedValueArray<Press>(pressMax);
					pressingArr = new FixedValueArray<Press>(pressMax);
					pressEndArr = new FixedValueArray<Press>(pressMax);
				}

				public void SetEmpty()
				{
					pressStartArr.Clear();
					pressInArr.Clear();
					pressingArr.Clear();
					pressEndArr.Clear();
				}

				public FixedValueArray<Press> pressStartArr;
				public FixedValueArray<Press> pressInArr;
				public FixedValueArray<Press> pressingArr;
				public FixedValueArray<Press> pressEndArr;
			}

			public TouchTypeInfo(int pressMax)
			{
				tracks = new FixedPool<TrackInfo>(10, 10, (FixedPool<TrackInfo> p) =>
				{
					return new TrackInfo(pressMax * 2);
				});

				beforePressingList = new CachedList<Press>(pressMax);
			}

			public FixedPool<TrackInfo> tracks;
			public CachedList<Press> beforePressingList;
		};

		protected abstract void OnOpen(OBRAZOScorePlayer scorePlayer);
		protected abstract void OnReset(OBRAZOScorePlayer scorePlayer);
		protected abstract void OnClose(OBRAZOScorePlayer scorePlayer);
		protected abstract void OnUpdate(OBRAZOScorePlayer scorePlayer);

		public abstract void Pause(OBRAZOScorePlayer scorePlayer);
		public abstract void Resume(OBRAZOScorePlayer scorePlayer);
		public abstract void Stop(OBRAZOScorePlayer scorePlayer);

		public enum PRESS_STATE : int
		{
			None = 0,
			PressStart,
			PressIn,
			Pressing,
			PressEnd,
		}

		public struct PressResult
		{
			public PRESS_STATE state;
			public uint trackIdx;
		}
	}
}
