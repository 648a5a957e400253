using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UniLinq;
using Xunit;

// The calls the game offers its own code that need the engine's objects but no frames. One class,
// because xunit runs classes in parallel and the engine stand-in's object tree is shared by the
// process.
public class HelperTests
{
	/// <summary>
	/// Packed to one byte, so the struct is 4 + 2 + 1 = 7 bytes with no padding, which is the
	/// length the byte check expects.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	struct Record
	{
		public int id;
		public short count;
		public byte flag;
	}

	static GameObject Child(GameObject parent, string name, string tag = "Untagged")
	{
		var go = new GameObject(name);
		go.tag = tag;
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static string Names(IEnumerable<GameObject> objects)
	{
		return string.Join(" ", objects.Select(g => g.name));
	}

	[Fact]
	public void GameExtentionMovesFindsLabelsWalksListsAndPicks()
	{
		var root = new GameObject("root");
		// The parent's offset and scale make world and local values differ, so each setter shows
		// which space it works in.
		root.transform.localPosition = new Vector3(10, 0, 0);
		root.transform.localScale = new Vector3(2, 2, 2);
		GameObject a = Child(root, "a");
		GameObject deep = Child(a, "b", "Text");
		GameObject later = Child(root, "b", "Text");
		deep.AddComponent<UILabel>().color = Color.black;
		later.AddComponent<UILabel>();

		// World setters go through the parent; local ones, scale and angles add to what is there.
		Transform t = a.transform;
		// World x 14 gives local (14 − 10) / 2 = 2. Adding 4 to world y adds 2 locally. Then z is
		// set to 3 and 1 is added to x, so local is (3, 2, 3) and world is (10 + 3·2, 2·2, 3·2) =
		// (16, 4, 6).
		t.SetPositionX(14);
		t.AddPositionY(4);
		t.SetLocalPositionZ(3);
		t.AddLocalPositionX(1);
		Assert.Equal(new Vector3(3, 2, 3), t.localPosition);
		Assert.Equal(new Vector3(16, 4, 6), t.position);
		// From scale (1, 1, 1): y becomes 5 and x drops to 0.
		t.SetLocalScaleY(5);
		t.AddLocalScaleX(-1);
		Assert.Equal(new Vector3(0, 5, 1), t.localScale);
		// 355 + 10 wraps to 5 on z, and 0 − 10 wraps to 350 on x.
		t.SetEulerAngleZ(355);
		t.AddEulerAngleZ(10);
		t.AddLocalEulerAngleX(-10);
		Assert.Equal(new Vector3(350, 0, 5), t.localEulerAngles);

		// Depth first: a's "b" before root's own later "b"; the tag walk visits both.
		Assert.Same(deep, root.FindChild("b"));
		Assert.Null(root.FindChild("none"));
		// Finds the component on the same depth-first match as FindChild.
		Assert.Same(deep.GetComponent<UILabel>(), root.GetFindChildAndComponent<UILabel>("b"));
		Assert.Same(deep, root.FindChildTag("Text"));
		Assert.Null(root.FindChildTag("Base"));
		var tagged = new List<GameObject>();
		root.ExecuteChildTags("Text", tagged.Add);
		Assert.Equal(new[] { deep, later }, tagged);

		// A text with a colour code turns the label white; plain text keeps its colour.
		root.SetChildLabelText("b", "plain");
		Assert.Equal("plain", deep.GetComponent<UILabel>().text);
		Assert.Equal(Color.black, deep.GetComponent<UILabel>().color);
		root.SetChildTagLabelText("Text", "[ff0000]red[-]");
		Assert.Equal("[ff0000]red[-]", deep.GetComponent<UILabel>().text);
		Assert.Equal(Color.white, deep.GetComponent<UILabel>().color);
		later.SetLabelText("later");
		Assert.Equal("later", later.GetComponent<UILabel>().text);

		// ForeachB stops once the action returns false (b2), and ForeachRB stops the same way
		// going backwards (rb2). The reverse index forms keep each element's own index.
		var list = new List<int> { 1, 2, 3 };
		var seen = new List<string>();
		list.Foreach(x => seen.Add("f" + x));
		list.Foreach((i, x) => seen.Add(i + ":" + x));
		list.ForeachB(x => { seen.Add("b" + x); return x < 2; });
		list.ForeachR(x => seen.Add("r" + x));
		list.ForeachR((i, x) => seen.Add("r" + i + ":" + x));
		list.ForeachRB(x => { seen.Add("rb" + x); return x > 2; });
		Assert.Equal("f1 f2 f3 0:1 1:2 2:3 b1 b2 r3 r2 r1 r2:3 r1:2 r0:1 rb3 rb2", string.Join(" ", seen));

		// Each pick gives every element in turn and nothing else.
		var names = new List<string> { "x", "y", "z" };
		var picks = new HashSet<string>();
		for (int i = 0; i < 200; i++)
		{
			// Each of the 200 rounds records one result per method, prefixed with its letter, and
			// the set must end up with every name for all three methods.
			picks.Add("o" + GameExtention.RandomOrderBy(names));
			picks.Add("e" + GameExtention.RandomElementAt(names));
			picks.Add("s" + GameExtention.RandomSkip(names));
		}
		Assert.Equal("ex ey ez ox oy oz sx sy sz", string.Join(" ", picks.OrderBy(p => p)));
		UnityEngine.Object.Destroy(root);
	}

	[Fact]
	public void GameUtilityWritesCommasUnixTimeAndStructBytes()
	{
		Assert.Equal("1,234,567", GameUtility.CommaToNumber(1234567));
		Assert.Equal("999", GameUtility.CommaToNumber(999));
		// The minus sign stays ahead of the grouped digits.
		Assert.Equal("-1,000", GameUtility.CommaToNumber(-1000));
		Assert.Equal("0", GameUtility.CommaToNumber(0));

		var moment = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc);
		Assert.Equal(1614834367L, GameUtility.dateTimeToUnixTime(moment));
		// The 900 milliseconds are cut off, so the result is the same second.
		Assert.Equal(1614834367L, GameUtility.dateTimeToUnixTime(moment.AddMilliseconds(900)));
		// The result comes back in local time, and converting it back gives the same seconds.
		DateTime local = GameUtility.unixTimeToDateTime(1614834367L);
		Assert.Equal(DateTimeKind.Local, local.Kind);
		Assert.Equal(moment, local.ToUniversalTime());
		Assert.Equal(1614834367L, GameUtility.dateTimeToUnixTime(local));
		Assert.Equal(local.ToString("yyyy/MM/dd HH:mm:ss"), GameUtility.unixTimeToDateTimeString(1614834367L));
		Assert.InRange(GameUtility.getNowUT() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);

		var record = new Record { id = 0x01020304, count = 5, flag = 7 };
		byte[] bytes = GameUtility.toBinary(record);
		// The int's bytes come low first, then the short's two bytes, then the flag, as on a
		// little-endian host.
		Assert.Equal(new byte[] { 4, 3, 2, 1, 5, 0, 7 }, bytes);
		Assert.Equal(record, GameUtility.toStructure<Record>(bytes));
		// Three bytes are too few for the seven-byte struct.
		Assert.ThrowsAny<ArgumentException>(() => GameUtility.toStructure<Record>(new byte[3]));
	}

	[Fact]
	public void UniLinqWalksSequencesAndObjectTrees()
	{
		int sum = 0;
		// 1 + 2 + 3 = 6, then 1·0 + 2·1 + 3·2 = 8, so the sum is 14.
		new[] { 1, 2, 3 }.Do(x => sum += x);
		new[] { 1, 2, 3 }.Do((x, i) => sum += x * i);
		Assert.Equal(14, sum);
		// Zip stops at the shorter sequence, so the 3 has no pair.
		Assert.Equal(new[] { "a1", "b2" }, MLEnumerable.Zip(new[] { 1, 2, 3 }, new[] { "a", "b" }, (n, s) => s + n));
		// Groups words into lists by first letter, keeping their order; a null source gives an
		// empty dictionary.
		IDictionary<char, IList<string>> byLetter = new[] { "apple", "bean", "avocado" }.ToDictionarys(w => w[0]);
		Assert.Equal(new[] { "apple", "avocado" }, byLetter['a']);
		Assert.Equal(new[] { "bean" }, byLetter['b']);
		Assert.Empty(((string[])null).ToDictionarys(w => w[0]));
		var source = new List<int> { 1, 2 };
		// The wrapper cannot be cast back to the list but still yields the same elements.
		Assert.False(source.AsSafeEnumerable() is List<int>);
		Assert.Equal(source, source.AsSafeEnumerable());
		var drawn = new HashSet<int>();
		for (int i = 0; i < 100; i++)
		{
			drawn.Add(new[] { 1, 2, 3 }.RandomElement());
		}
		Assert.Equal(new[] { 1, 2, 3 }, drawn.OrderBy(x => x));

		var root = new GameObject("u");
		GameObject a = Child(root, "a");
		Child(a, "a1");
		Child(root, "b");
		Assert.Equal("a b", Names(root.Children()));
		Assert.Equal("a a1 b", Names(root.ChildrenAll()));
		Assert.Equal("u a a1 b", Names(root.ChildrenAllAndSelf()));
		// The filter prunes a whole branch: dropping "a" drops its child "a1" too.
		Assert.Equal("b", Names(root.ChildrenAll(g => g.name != "a")));
		Assert.Equal("u b", Names(root.ChildrenAllAndSelf(g => g.name != "a")));

		// Destroyed objects: only the Unity-aware filter drops them.
		var gone = new GameObject("gone");
		UnityEngine.Object.Destroy(gone);
		// Lets the Destroy take effect before the filters run.
		EngineLoop.Frame();
		// The Unity-aware filter drops both the destroyed object and the null, while plain NotNull
		// drops only the null.
		Assert.Equal(new[] { root }, new[] { root, gone, null }.NotNullForUnity());
		Assert.Equal(2, new[] { root, gone, null }.NotNull().Count());

		// Whether the parents let an object show; its own active flag comes back as it was.
		root.SetActive(false);
		Assert.False(a.IsHierarchy());
		Assert.True(a.activeSelf);
		a.SetActive(false);
		root.SetActive(true);
		Assert.True(a.IsHierarchy());
		Assert.False(a.activeSelf);

		// The root's Transform is the component found as IEnumerable, and nothing on it is
		// IDisposable.
		Assert.Same(root.transform, root.GetInterface<IEnumerable>());
		Assert.Null(root.GetInterface<IDisposable>());
		Assert.Single(root.GetInterfaces<IEnumerable>());
		UnityEngine.Object.Destroy(root);
	}

	[Fact]
	public void TableBaseReadsItsListSetsAndAppliesBack()
	{
		// GetValue reads through a table built from the list. SetValue changes only that table, so
		// the list keeps one entry until Apply writes the table back, and Reset empties both.
		var table = new Game.MessageList();
		table.GetList().Add(new Game.MessagePair { Key = "a", Value = "1" });
		Assert.Equal("1", table.GetValue("a"));
		Assert.Null(table.GetValue("x"));
		table.SetValue("a", "2");
		table.SetValue("b", "3");
		Assert.Equal("2", table.GetValue("a"));
		Assert.Equal("3", table.GetTable()["b"]);
		Assert.Single(table.GetList());
		table.Apply();
		Assert.Equal("a=2 b=3", string.Join(" ", table.GetList().Select(p => p.Key + "=" + p.Value)));
		table.Reset();
		Assert.Empty(table.GetList());
		// A table never read (as after it is deserialised) applies its list as it is.
		var read = new Game.MessageList();
		read.GetList().Add(new Game.MessagePair { Key = "c", Value = "4" });
		read.Apply();
		Assert.Equal("c=4", string.Join(" ", read.GetList().Select(p => p.Key + "=" + p.Value)));
		// After Reset the earlier key is gone from the table too.
		Assert.Null(table.GetValue("a"));
	}
}
