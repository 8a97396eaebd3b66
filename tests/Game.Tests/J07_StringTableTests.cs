/*
 * Tests the string table asset: adding, replacing and removing entries by category and id,
 * renaming or deleting entries through their hashed keys and a mask, and counting and parsing ${…}
 * parameters. Errors are caught by subscribing to Debug.logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class J07_StringTableTests : GameTest
{
	/// <summary>The key SetEntry gives a category / id pair: the category hash shifted up, plus the id hash.</summary>
	static ulong Key(string category, string id) { return ((ulong)(uint)category.GetHashCode() << 32) + (uint)id.GetHashCode(); }

	[Fact]
	public void J07_SetEntry_FindsEntriesByCategoryAndIdWithTheirParameterCounts()
	{
		var table = Asset<FyStringTableAsset>();
		table.SetEntry("menu", "start", "Start");
		table.SetEntry("menu", "score", "Score ${points} of ${total}");
		table.SetEntry("hud", "start", "Go ${name}!");
		// Entries keep the order they were added in, so "menu"/"score" sits at index 1, and its
		// two ${…} placeholders give a parameter count of 2.
		Assert.Equal(1, table.GetEntry("menu", "score"));
		Assert.Equal(2, table.m_Entries[1].m_Parameters);
		Assert.Equal("Go ${name}!", table.m_Entries[table.GetEntry("hud", "start")].m_Value);
		Assert.Equal(-1, table.GetEntry("hud", "score"));

		// Setting an existing key replaces the entry in place: the count stays 3 and the parameter
		// count is worked out again, here 0.
		table.SetEntry("menu", "score", "Score");
		Assert.Equal(3, table.m_Entries.Length);
		Assert.Equal(0, table.m_Entries[1].m_Parameters);
		// Removing index 0 shifts the later entries down, so "hud"/"start" moves from index 2 to
		// 1.
		table.RemoveEntry("menu", "start");
		Assert.Equal(1, table.GetEntry("hud", "start"));
		Assert.Equal(-1, table.GetEntry("menu", "start"));
	}

	[Fact]
	public void J07_ModifyEntryKeys_RenamesOrDeletesTheMatchingKeys_ZeroOldKeyDoesNothing()
	{
		var table = Asset<FyStringTableAsset>();
		table.SetEntry("menu", "start", "Start");
		table.SetEntry("menu", "quit", "Quit");
		table.ModifyEntryKeys(0ul, Key("menu", "begin"), ~0ul);
		// With the full mask ~0 the whole key must match, and only "menu"/"start" is renamed.
		table.ModifyEntryKeys(Key("menu", "start"), Key("menu", "begin"), ~0ul);
		Assert.Equal(-1, table.GetEntry("menu", "start"));
		Assert.Equal("Start", table.m_Entries[table.GetEntry("menu", "begin")].m_Value);
		// A new key of 0 deletes the matching entry instead, leaving "Quit" at index 0.
		table.ModifyEntryKeys(Key("menu", "begin"), 0ul, ~0ul);
		Assert.Equal(new[] { "Quit" }, System.Array.ConvertAll(table.m_Entries, e => e.m_Value));
		Assert.Equal(0, table.GetEntry("menu", "quit"));

		// A category rename masks the upper half, and reaches ids whose hash is negative too.
		string line = Enumerable.Range(0, 64).Select(i => "line" + i).First(id => id.GetHashCode() < 0);
		// Key casts the id hash through uint, so a negative hash fills only the lower 32 bits and
		// leaves the category half alone.
		table.SetEntry("menu", line, "Line");
		const ulong category = 0xFFFFFFFF00000000ul;
		// The mask compares only the upper half, so every "menu" entry takes the "hud" category
		// and keeps its id bits.
		table.ModifyEntryKeys(Key("menu", "") & category, Key("hud", "") & category, category);
		Assert.Equal(0, table.GetEntry("hud", "quit"));
		Assert.Equal(1, table.GetEntry("hud", line));
	}

	[Fact]
	public void J07_Parameters_StrayCloseSkipped_UnclosedLogged_InnermostParsed()
	{
		var errors = new List<string>();
		// Only Error messages are kept, so other log output does not change the counts asserted
		// below.
		System.Action<string, LogType> log = (text, type) => { if (type == LogType.Error) errors.Add(text); };
		Debug.logged += log;
		// The stray "}" is skipped and only ${x} counts; in the next string the unclosed ${y adds
		// the one logged error.
		Assert.Equal(1, FyStringTableAsset.CountParameters("a } ${x}"));
		Assert.Equal(1, FyStringTableAsset.CountParameters("${x} ${y"));
		Assert.Single(errors);

		string left = "L", parameter = "P", right = "R";
		// A string with no ${…} leaves all three ref arguments unchanged.
		FyStringTableAsset.ParseParameter("no parameter", ref left, ref parameter, ref right);
		Assert.Equal(new[] { "L", "P", "R" }, new[] { left, parameter, right });
		FyStringTableAsset.ParseParameter("a${b${c}d}", ref left, ref parameter, ref right);
		// Debug.logged is a static event, so the handler is removed before the asserts.
		Debug.logged -= log;
		// Only the innermost ${c} is taken as the parameter, the text on each side goes to left
		// and right, and the nesting logs a second error.
		Assert.Equal(new[] { "a${b", "c", "d}" }, new[] { left, parameter, right });
		Assert.Equal(2, errors.Count);
	}
}
