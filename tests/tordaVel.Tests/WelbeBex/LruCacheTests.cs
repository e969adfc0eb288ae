/*
 * Tests the LRU cache through a subclass whose entry size is the string's length, so eviction can
 * be traced in characters.
 */
using WelbeBex;
using Xunit;

namespace tordaVel.Tests.WelbeBex
{
	public class LruCacheTests
	{
		class TextCache : LruCache<string, string>
		{
			public TextCache(int maxSize) : base(maxSize) { }

			/// <summary>
			/// Sizes count characters, so a maximum of 10 holds, for example, two four-letter
			/// values.
			/// </summary>
			protected override int SizeOf(string key, string value) => value.Length;
		}

		[Fact]
		public void TheLeastRecentlyUsedValuesGoFirstOnceTheSizesTheCacheComputesPassItsMaximum()
		{
			var cache = new TextCache(10);
			cache.Put("a", "aaaa");
			cache.Put("b", "bbbb");
			Assert.Equal("aaaa", cache.Get("a"));

			// a and b use 8 and c brings the total to 12. The Get made a recent, so b, the least
			// recently used, goes and 8 remains.
			cache.Put("c", "cccc");

			Assert.Null(cache.Get("b"));
			Assert.Equal("aaaa", cache.Get("a"));
			Assert.Equal("cccc", cache.Get("c"));

			// Replacing a with one character leaves c 4 plus a 1, 5 in all.
			cache.Put("a", "a");
			// d brings the total to 9, within 10, so nothing is evicted.
			cache.Put("d", "dddd");
			Assert.Equal("a", cache.Get("a"));
			Assert.Equal("dddd", cache.Get("d"));
			Assert.Equal("cccc", cache.Get("c"));

			// An 11-character value alone exceeds the maximum of 10, so it is not kept.
			cache.Put("e", "eeeeeeeeeee");
			Assert.Null(cache.Get("e"));
		}

		[Fact]
		public void EvictAllEmptiesTheCache()
		{
			var cache = new TextCache(10);
			cache.Put("a", "aaaa");
			cache.Put("b", "bbbb");

			cache.EvictAll();

			Assert.Null(cache.Get("a"));
			Assert.Null(cache.Get("b"));
			// After EvictAll the full maximum of 10 is free again, so one entry of exactly 10
			// fits.
			cache.Put("c", "cccccccccc");
			Assert.Equal("cccccccccc", cache.Get("c"));
		}
	}
}
