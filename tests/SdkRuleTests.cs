/*
 * Tests the memory reader and writer the SDK calls marshal through, and the order of setup the
 * server ad and articles need. The rules checked are the byte layout of each value type and the
 * error cases for bad counts and a double release. Callbacks give null arrays on error. Server ad
 * and articles calls do nothing before Core starts, throw until their own init runs, and a second
 * init changes nothing. The articles button is placed at a percentage offset from its screen
 * corner.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using TalriNix.SDK;
using TalriNix.SDK.Components;
using TalriNix.SDK.Utils;
using UnityEngine;
using Xunit;

/// <summary>Job 29 and the rules the SDK calls rest on.</summary>
public class SdkRuleTests : GameTest
{
	[Fact]
	public void ReaderAndWriterShareTheSdkLayouts()
	{
		IntPtrExW w = new IntPtrExW();
		w.allocate(64);
		w.writeBool(true);
		w.writeInt32(-7);
		w.writeInt8Array(new byte[] { 9, 8 });
		w.writeString("ab");
		IntPtrExR r = new IntPtrExR(w.ptr());
		Assert.True(r.readBool());
		Assert.Equal(-7, r.readInt32());
		Assert.Equal(new byte[] { 9, 8 }, r.readInt8Array());
		// The writer stores a string as an int32 length followed by its bytes and then a zero
		// byte.
		Assert.Equal(2, r.readInt32());
		Assert.Equal(new byte[] { (byte)'a', (byte)'b' }, r.readInt8Array());
		Assert.Equal(0, r.readInt8());
		w.release();
		// A second release throws.
		Assert.Throws<Exception>(() => w.release());

		IntPtr p = Marshal.AllocHGlobal(64);
		// Native strings and bool arrays use one 32-bit word per item after an int32 count: 2,
		// 'h', 'i' reads "hi", and 2, 1, 0 reads true, false.
		int[] words = { 2, 'h', 'i', 2, 1, 0 };
		Marshal.Copy(words, 0, p, words.Length);
		r.set_ptr(p);
		Assert.Equal("hi", r.readString());
		Assert.Equal(new[] { true, false }, r.readBoolArray());
		// For int64 arrays the count fills the first 8 bytes, with the values at offsets 8 and 16.
		Marshal.WriteInt64(p, 0, 2);
		Marshal.WriteInt64(p, 8, 5000000000);
		Marshal.WriteInt64(p, 16, -1);
		r.set_ptr(p);
		Assert.Equal(new long[] { 5000000000, -1 }, r.readInt64Array());
		Marshal.WriteInt32(p, 0, 0);
		r.set_ptr(p);
		// A count of 0 gives a null array, not an empty one.
		Assert.Null(r.readStringArray());
		Marshal.WriteInt32(p, 0, -1);
		r.set_ptr(p);
		// A negative count throws OverflowException.
		Assert.Throws<OverflowException>(() => r.readInt32Array());
		Marshal.FreeHGlobal(p);
	}

	[Fact]
	public void ScoreCallbacksGiveNoArraysOnAnError()
	{
		// Core is never initialized in this test, so the query fails and the callback gets null
		// for positions.
		ProfileManager.registerCallbacks();
		int[] positions = { 1 };
		ProfileManager.getServerScores("scores", 0, 5, 3, 1, (e, p, n, r) => positions = p);
		Assert.Null(positions);
	}

	[Fact]
	public void ServerAdAndArticlesWaitForCoreThenNeedTheirOwnInit()
	{
		// Before Core is initialized these calls do nothing and throw nothing.
		ServerAD.play();
		ServerArticles.showButton(0, 0, 0);
		Core.initialize(1280, 800, "en", false, 40, 1, 0xE8);
		// Once Core runs, each call throws until the module's own init has run.
		Assert.Throws<Exception>(() => ServerAD.play());
		Assert.Throws<Exception>(() => ServerAD.stop());
		Assert.Throws<Exception>(() => ServerArticles.hideButton());
		ServerAD.init(0, 0, 1, 2);
		ServerAD.play();
		Assert.Equal("server ad plays", SdkLastLine);
		// A second ServerAD.init changes nothing, so no new line is logged.
		ServerAD.init(3, 3, 3, 3);
		Assert.Equal("server ad plays", SdkLastLine);
		ServerArticles.init();
		ServerArticles.showButton(10, 20, (int)(ServerArticles.Anchor.LEFT | ServerArticles.Anchor.TOP));
		Assert.Equal("articles button at 10,20 (anchor 20)", SdkLastLine);
	}

	[Fact]
	public void ArticlesButtonCornersAreOffsetInPercentOfTheScreen()
	{
		// Offsets are 5% of the 1280 by 800 screen: 64 and 40 in from the left and top, and 1280 -
		// 64 = 1216 and 800 - 40 = 760 from the right and bottom. Each corner has its own anchor
		// value.
		string[] expected = { null, "20 64,40", "24 1216,40", "36 64,760", "40 1216,760" };
		foreach (ServerArticlesCmp.Align align in Enum.GetValues(typeof(ServerArticlesCmp.Align))) {
			ServerArticlesCmp c = new GameObject("a").AddComponent<ServerArticlesCmp>();
			c.align = align;
			c.offsetX = 5;
			c.offsetY = 5;
			typeof(ServerArticlesCmp).GetMethod("setPosition", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, null);
			Func<string, int> get = f => Convert.ToInt32(typeof(ServerArticlesCmp).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c));
			Assert.Equal(expected[(int)align], get("anchor_") + " " + get("x_") + "," + get("y_"));
		}
	}
}
