using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	public class CollectionTests
	{
		// UIDraggableCircularPanel fills its buffers, resizes to 0 and back; PlayData writes every
		// slot after Clear and then resizes to the play's length.
		[Fact]
		public void ResizeKeepsWhatTheSlotsHold()
		{
			var buffers = new FixedArray<object>(3, 3);
			buffers.Fill(0, 3, i => new object());
			object first = buffers[0];
			buffers.Resize(0);
			buffers.Resize(3);
			Assert.Same(first, buffers[0]);

			var life = new FixedValueArray<byte>(600);
			life.Clear();
			for (int i = 0; i < life.Capacity; i++) life[i] = 255;
			life.Resize(241);
			Assert.Equal(255, life[240]);
		}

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
