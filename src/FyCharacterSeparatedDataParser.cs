/*
 * Parses separator-delimited text and passes each row's fields to a callback, one call per row. A
 * single pass walks the characters and tracks whether it is inside quotes. Outside quotes a
 * separator ends a field and a newline ends the field and the row. Carriage returns are dropped,
 * and a doubled quote inside quotes gives one quote character. The same list is cleared after each
 * callback, so callers must copy it to keep it.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

public class FyCharacterSeparatedDataParser
{
	public delegate void ReadLineDelegate( int iLine, List<string> sEntries );

    public FyCharacterSeparatedDataParser()
	{
    }

    public static void LoadFromFile( string sFileName, char cSeparator, ReadLineDelegate onLineRead )
    {
        ParseFile(File.ReadAllText(sFileName), cSeparator, onLineRead);
    }

    public static void ParseFile( string sFile, char cSeparator, ReadLineDelegate onLineRead )
    {
		int nCursor = 0;
		int nLength = sFile.Length;

		List<string> aLineEntries = new List<string>();
		int nLine = 0;
		StringBuilder cBuilder = new StringBuilder( string.Empty );
		bool bStringStart = false;
		while( nCursor < nLength )
        {
			char cCurrent = sFile[nCursor++];
			char cOriginal = cCurrent;
			if( !bStringStart && cCurrent == cSeparator )
			{
				cCurrent = '\n'; //Kind of hacky, but we'll interpret the separator as a newline
			}

			switch( cCurrent )
			{
				case '"':
				{
					if( !bStringStart )
					{
						bStringStart = true;
					}
					else
					{
						if( nCursor == nLength )
						{
							bStringStart = false; //Always end strings at the end of file.
							goto case '\n';
						}

						if( sFile[nCursor] == '"' )
						{
							cBuilder.Append( "\"" );
							nCursor++;
						}
						else
						{
							bStringStart = false;
						}
					}
					break;
				}
				case '\r':
				{
					//Skip
					break;
				}
				case '\n':
				{
					if( bStringStart )
					{
						cBuilder.Append( cCurrent );
					}
					else
					{
						aLineEntries.Add( cBuilder.ToString() );
						cBuilder.Length = 0;

						// A separator that is the last character of the text also ends the row,
						// since no newline follows.
						if( cOriginal == '\n' || nCursor == nLength )
						{
                            onLineRead(nLine++, aLineEntries);
							aLineEntries.Clear();
						}
					}
					break;
				}

				default:
				{
					cBuilder.Append( cCurrent );
					break;
				}
			}
		}

		//Handle last field in the file
		if( aLineEntries.Count > 0 || cBuilder.Length > 0 )
		{
			// Flushes a final row that no newline ended; for example, "a,b" emits a and b here.
			aLineEntries.Add( cBuilder.ToString() );
			onLineRead( nLine++, aLineEntries );
		}
	}
}
