/*
 * Encrypts and decrypts byte arrays with AES in CBC mode under a 32-byte key derived from a
 * passphrase string. Encrypt draws a fresh IV on every call and returns it combined with the
 * ciphertext. Decrypt expects the first IV_SIZE bytes of its input to be that IV and decrypts the
 * rest.
 */
using System;
using System.Security.Cryptography;
using System.IO;

public class FyAES
{
	public static int IV_SIZE = 16;

	RijndaelManaged m_iAES = new RijndaelManaged();
	byte[] m_aKey = new byte[32];

	public FyAES( string sCryptKey )
	{
		GenerateByteKey( sCryptKey, m_aKey );
		m_iAES = new RijndaelManaged();
		m_iAES.Mode = CipherMode.CBC;
	}

	public byte[] Encrypt( byte[] aBytes, int nOffset, int nBytes )
	{
		m_iAES.GenerateIV();
		MemoryStream output = new MemoryStream();
		ICryptoTransform encryptor = m_iAES.CreateEncryptor( m_aKey, m_iAES.IV );
		CryptoStream txfrm = new CryptoStream( output, encryptor, CryptoStreamMode.Write );
		
		txfrm.Write( aBytes, nOffset, nBytes );
		txfrm.FlushFinalBlock();
		byte[] aResult = output.ToArray();
		aResult = FyTypes.Append( m_iAES.IV, aResult );

		txfrm.Close();
		output.Close();
		return aResult;
	}
	public byte[] Decrypt( byte[] aBytes )
	{
		byte[] aIV = new byte[IV_SIZE];
		Array.Copy(aBytes, 0, aIV, 0, IV_SIZE);
		MemoryStream input = new MemoryStream( aBytes, IV_SIZE, aBytes.Length - IV_SIZE );

		ICryptoTransform decryptor = m_iAES.CreateDecryptor( m_aKey, aIV );
		CryptoStream txfrm = new CryptoStream( input, decryptor, CryptoStreamMode.Read);
		// Plaintext is never longer than the input, so a buffer of the full input length is
		// enough; it is trimmed to the bytes actually read.
		byte[] aResult = new byte[aBytes.Length];
		int nTotal = 0;
		int nRead;
		while( ( nRead = txfrm.Read(aResult, nTotal, aResult.Length - nTotal) ) > 0 )
			nTotal += nRead;
		Array.Resize( ref aResult, nTotal );

		txfrm.Close();
		input.Close();
		return aResult;
	}

	void GenerateByteKey( string sKey, byte[] aBytes )
	{
		byte[] aInputBytes = System.Text.Encoding.UTF8.GetBytes( sKey );
		byte nHelper = 0xbf;
		for( int ii = 0 ; ii < aBytes.Length ; ii++ )
		{
			for( int jj = 0 ; jj < aInputBytes.Length ; jj++ )
			{
				// Every passphrase byte is folded into a running value that carries over between
				// passes, and each pass's final value becomes the next key byte.
				nHelper = (byte)( ((nHelper + 13) ^ aInputBytes[jj]) - 47 );
			}
			aBytes[ii] = nHelper;
		}
	}
}
