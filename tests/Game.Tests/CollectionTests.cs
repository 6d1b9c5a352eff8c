using System.Collections.Generic;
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
	}
}
