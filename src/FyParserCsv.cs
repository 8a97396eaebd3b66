/*
 * Enumerates the fields of comma-separated text one at a time and reports each with its row number
 * and its index within the row. The object is its own enumerator: GetEnumerator resets the cursor
 * and returns this, so two enumerations cannot run at once. MoveNext calls ParseEntry, which reads
 * one field from the cursor, joins its quoted and unquoted pieces, and reports whether the field
 * ended the row. The next call then starts a new row.
 */
using System.IO;
using System.Collections;

public class FyParserCsv : IEnumerable, IEnumerator
{
	public struct Entry
    {
        public string m_sText;
        public int m_nRow;
        public int m_nIndex;
    }

    int m_nIndex;
    bool m_bRowComplete;
    Entry m_iEntry;

    /*
     * Simple enumeration. example usage:
     * 
     * FyParserCsv csv = new FyParserCsv(myFilePath);
     * foreach (FyParserCsv.Entry entry in csv)
     *     Debug.Log(entry.m_sText);
     */

	public FyParserCsv( string sPath )
	{
		LoadFile( sPath );
	}

    string m_sCsvText;

    public void LoadFile( string sPath )
    {
        m_sCsvText = File.ReadAllText( sPath );
    }

    public void LoadText( string sText )
    {
        m_sCsvText = sText;
    }

    public IEnumerator GetEnumerator()
    {
        m_nIndex = 0;
        m_bRowComplete = false;
        return this;
    }

    public bool MoveNext()
    {
        if (m_nIndex >= m_sCsvText.Length)
            return false;

        // The first call of a pass starts at row 0 with index -1, which is raised to 0 just below.
        if (m_nIndex == 0)
        {
            m_iEntry.m_nRow = 0;
            m_iEntry.m_nIndex = -1;
        }
        if (m_bRowComplete)
        {
           m_iEntry.m_nRow++;
           m_iEntry.m_nIndex = -1;
           m_bRowComplete = false;
        }
        m_iEntry.m_nIndex++;

        // Enumeration stops when a quoted field is not closed, and that field is not returned.
        return ParseEntry(m_sCsvText, ref m_nIndex, out m_iEntry.m_sText, out m_bRowComplete);
    }

    public void Reset()
    {
        m_nIndex = 0;
    }

    public object Current
    {
        get { return m_iEntry; }
    }

    private static readonly char c_cSeperator = ',';

    private bool ParseEntry( string sText, ref int nIndex, out string sToken, out bool bLastTokenInRow)
    {
        int nIndexEnd;
        bool bWithinQuote = false;

        sToken = string.Empty;
        bLastTokenInRow = false;

        // Reads plain text up to the next comma, quote or line break.
        nIndexEnd = sText.IndexOfAny(c_aDelimiters, nIndex);
        if (nIndexEnd < 0)
            nIndexEnd = sText.Length;
        if (nIndexEnd > nIndex)
        {
            sToken = sToken + sText.Substring(nIndex, nIndexEnd - nIndex);
            nIndex = nIndexEnd;
        }

        while (nIndex < sText.Length && sText[nIndex] == '\"')
        {
            // Inside quotes a doubled quote adds one literal quote; for example, "a""b" gives a"b.
            if (bWithinQuote && nIndex < sText.Length - 1 && sText[nIndex + 1] == '\"')
            {
                sToken = sToken + '\"';
                ++nIndex;
            }
            else
            {
                bWithinQuote = !bWithinQuote;
            }
            if (bWithinQuote)
            {
                nIndexEnd = sText.IndexOf('\"', ++nIndex);
                if (nIndexEnd < 0)
                    //Quotation not terminated before end of file
                    return false;
            }
            else
            {
                nIndexEnd = sText.IndexOfAny(c_aDelimiters, ++nIndex);
                if (nIndexEnd < 0)
                    nIndexEnd = sText.Length;
            }
            if (nIndexEnd > nIndex)
            {
                sToken = sToken + sText.Substring(nIndex, nIndexEnd - nIndex);
                nIndex = nIndexEnd;
            }
        }
        // Trims whitespace from both ends of the joined field, including whitespace that was
        // inside quotes.
        sToken = sToken.Trim();

        // The loop stops only at a non-quote, so the row ends at a line break or at the end of the
        // text.
        bLastTokenInRow = (nIndex >= sText.Length || sText[nIndex] != c_cSeperator);
        // Steps past the delimiter and skips following whitespace. A line break is skipped only
        // after a row's end; after a separator it ends the row's last, empty field.
        ++nIndex;
        while(nIndex < sText.Length && char.IsWhiteSpace(sText[nIndex]) && (bLastTokenInRow || (sText[nIndex] != '\r' && sText[nIndex] != '\n')))
        {
            ++nIndex;
        }
        return !bWithinQuote;
    }

    /// <summary>
    /// Declared after c_cSeperator because static initializers run in textual order, so the comma
    /// is already set when this array is built.
    /// </summary>
    private static readonly char[] c_aDelimiters = new char[] {
        FyParserCsv.c_cSeperator,
        '\"',
        '\r',
        '\n'
    };
}
