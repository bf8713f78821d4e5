/*
 * Scrambles text reversibly, and only when CallService.m_bNeedEncryption is set. Encrypt
 * URI-escapes the text, XORs each character with the repeating key, and writes the low eight bits
 * as two letters from 'A' to 'P'. Decrypt reverses those steps and then unescapes, so both must
 * agree on key position and letter alphabet.
 */
using UnityEngine;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class GameEncryption
{
	/// <summary>
	/// Character i of the message pairs with key character i modulo the key length, in both
	/// directions.
	/// </summary>
	static ObscuredString strEncrytKey = "ENCRYPTION_KEY_PLACEHOLDER";

    public GameEncryption()
	{
		
	}

    public static string Decrypt(string strData, string strKey = "")
    {
        // Empty input is returned unchanged, as is all input when the flag is off.
        if (!CallService.m_bNeedEncryption || strData.Equals(string.Empty))
        {
            return strData;
        }

        StringBuilder strBuilder = new StringBuilder();
        int nStrLen = strData.Length;
        int nKeyLen = strEncrytKey.Length;
        int nkeyIndex = 0;

        char[] chrArrayData = strData.ToCharArray();
        char[] chrArrayKey = strEncrytKey.ToString().ToCharArray();

        for(int i=0;i<nStrLen;i=i+2)
        {
            // Each letter pair is rebuilt into one value. Example: "EL" gives (4 << 4) | 11 = 0x4B
            // before the XOR with the key.
            char chData = (char)((((((chrArrayData[i] - 65) << 4) | (chrArrayData[i+1] - 65)) ^ (chrArrayKey[nkeyIndex % nKeyLen])) ));
            strBuilder.Append(chData);
            nkeyIndex++;
        }

        return WWW.UnEscapeURL(strBuilder.ToString());
    }

    public static string Encrypt(string strData, string strKey = "")
    {
        if (!CallService.m_bNeedEncryption)
        {
            return strData;
        }

        string strMsg = Uri.EscapeUriString(strData);
        int nStrLen = strMsg.Length;
        int nKeyLen = strEncrytKey.Length;
        int nkeyIndex = 0;

        char[] chrArrayData = strMsg.ToCharArray();
        char[] chrArrayKey = strEncrytKey.ToString().ToCharArray();

        StringBuilder strBuilder = new StringBuilder();
        for (int i = 0; i < nStrLen; i++)
        {
            nkeyIndex = chrArrayData[i] ^ chrArrayKey[i % nKeyLen];

            // Splits the XOR result into high and low nibbles offset from 'A'. Example: 0x4B
            // becomes 'E' then 'L'.
            char chData = (char)(((nkeyIndex >> 4) & 0x0F) + 65);
            strBuilder.Append(chData);
            chData = (char)(((nkeyIndex >> 0) & 0x0F) + 65);
            strBuilder.Append(chData);
        }

        return strBuilder.ToString();
    }
}
