using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CollectionTests
	{
		// WWWImage's texture cache: an entry in use must never be dropped, an unused one goes when
		// the memory capacity is passed.
		[Fact]
		public void PoolDictionaryDropsOnlyUnusedEntriesPastItsMemory()
		{
			var d = new PoolDictionary<string, string>(10, 100);
			string v;
			d.Add("a", "A", 60);
			d.Decommit("a", false);
			Assert.True(d.Commit("a", out v));
			d.Decommit("a", false);
			d.Add("b", "B", 60);
			Assert.False(d.Commit("a", out v));
			d.Add("c", "C", 60);
			Assert.True(d.Commit("b", out v));
			Assert.Equal("B", v);
		}

		// A second request for a picture that is still loading is answered with the picture, when it arrives.
		[Fact]
		public void RamHitOnALoadStillRunningIsAnsweredWithItsPicture()
		{
			TestGame.Fresh();
			WWWImage.Terminate();
			new GameObject("Prototype").AddComponent<CoroutineTaskManager>();
			string url = MakeFileUrl.Rebuild(Path.Combine(TestGame.Server, "images", "user", "me.png"));
			var answers = new List<bool>();
			WWWImage.LoadFrom_RAM_or_WWW_Solo(url, 0, r => answers.Add(r.Value.IsSucceed));
			WWWImage.LoadFrom_RAM_or_WWW_Solo(url, 0, r => answers.Add(r.Value.IsSucceed));
			TestGame.Frames(() => answers.Count == 2);
			Assert.Equal(new[] { true, true }, answers);
			PlayerLoop.Reset();
		}

		// The item table's description queries: a key given twice keeps its last value.
		[Fact]
		public void UriQueryKeepsTheLastValueOfARepeatedKey()
		{
			Assert.Equal("2", UriQuery.Parse("Pack?mb=1&mb=2")["mb"]);
		}
	}
}
