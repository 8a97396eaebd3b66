/*
 * Tests two CSV readers: FyParserCsv reads a file and yields each field with its row and column,
 * and FyCharacterSeparatedDataParser.ParseFile hands each record's fields to a callback. Each
 * field or record is flattened into a string for comparison.
 */
using System.Collections.Generic;
using Xunit;

public class J08_CsvTests : GameTest
{
	/// <summary>Every field of the text, read from a file, as "row,column:text".</summary>
	List<string> Csv(string text)
	{
		string path = System.IO.Path.Combine(DataPath, "table.csv");
		// The per-test data folder has to be created before the file can be written into it.
		System.IO.Directory.CreateDirectory(DataPath);
		System.IO.File.WriteAllText(path, text);
		var fields = new List<string>();
		foreach (FyParserCsv.Entry e in new FyParserCsv(path)) fields.Add(e.m_nRow + "," + e.m_nIndex + ":" + e.m_sText);
		return fields;
	}

	/// <summary>Every record of the text as "line:field|field".</summary>
	static List<string> Records(string text, char separator)
	{
		var records = new List<string>();
		FyCharacterSeparatedDataParser.ParseFile(text, separator, (line, entries) => records.Add(line + ":" + string.Join("|", entries)));
		return records;
	}

	[Fact]
	public void J08_ParserCsv_ReadsQuotedFieldsByRowAndColumn_Trimmed()
	{
		// Doubled quotes become one and quoted commas stay in the field. The blank line is
		// skipped, so x starts row 1, and " y " is trimmed to "y".
		Assert.Equal(new[] { "0,0:name", "0,1:say \"hi\", bob", "0,2:3", "1,0:x", "1,1:y", "1,2:z" },
			Csv("name,\"say \"\"hi\"\", bob\",3\r\n\r\nx, y ,\"z\"\n"));
	}

	[Fact]
	public void J08_ParserCsv_EmptyQuotedFieldIsEmpty_UnterminatedQuoteEndsTheRead()
	{
		Assert.Equal(new[] { "0,0:a", "0,1:", "0,2:b" }, Csv("a,\"\",b"));
		Assert.Equal(new[] { "0,0:a" }, Csv("a,\"b"));
		// A field holding only a space trims to empty.
		Assert.Equal(new[] { "0,0:a", "0,1:", "1,0:b", "1,1:c" }, Csv("a, \r\nb,c"));
	}

	[Fact]
	public void J08_SeparatedData_QuotesKeepSeparatorsAndNewlines()
	{
		Assert.Equal(new[] { "0:a|b;c", "1:d\ne|say \"hi\"", "2:f||g" },
			Records("a;\"b;c\"\r\n\"d\ne\";\"say \"\"hi\"\"\"\r\nf;;g", ';'));
	}

	[Fact]
	public void J08_SeparatedData_ClosingNewlineOrQuote_AddsNoEmptyRecord()
	{
		// A trailing newline or closing quote ends the last record without adding an empty one.
		Assert.Equal(new[] { "0:a|b" }, Records("a,b\n", ','));
		Assert.Equal(new[] { "0:a|b" }, Records("a,\"b\"", ','));
	}
}
