/*
 * Stateless static helpers for building strings: joining lists, repeating text, measuring length
 * with Korean characters counted twice, and converting or comparing dotted version strings. Two
 * regex helpers turn pattern matches into numbered format placeholders, optionally wrapped in
 * colour tags. ToEncrypt and ToDecrypt form a pair: DES-CBC output from ToEncrypt is Base64 text
 * that ToDecrypt reverses with the same key and IV.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System;
using System.Text.RegularExpressions;

public class StringUtil
{
	/// <summary>
	/// Joins with a comma and no spaces; an empty list gives an empty string.
	/// </summary>
	public static string ToStringFromList( IList<string> p_list )
	{
		string _retStr = string.Empty;
		int len = p_list.Count;
		for(int i = 0; i < p_list.Count; ++i)
		{
			_retStr += ( p_list[i] + (i < len -1 ? "," : string.Empty) );
		}
		return _retStr;
	}
	
	public static string ToStringFromXMLnode(System.Xml.XmlNode p_node)
	{
		return p_node.OuterXml;
	}
	
	/// <summary>
	/// ASCII CODE 추출˜ 
	/// </summary>
	/// <returns>
	/// ASCII 코드를 Int형으로 반환
	/// </returns>
	/// <param name='p_chrData'>
	/// ASCII 코드를 추출할 문자열
	/// </param>
	public static int GetASCIICodeFromChar(char p_chrData)
	{	
		byte[] _byteTmp;
		
		// Encoding.ASCII turns characters above 127 into '?', so any such character returns 63.
		_byteTmp = Encoding.ASCII.GetBytes(p_chrData + string.Empty);
		
		return System.Convert.ToInt32(_byteTmp[0]);
	}
	
	/// <summary>
	/// 스트링을 p_nCount만큰 반복한다. 
	/// </summary>
	/// <param name='p_str'>
	/// 반복할 스트링
	/// </param>
	/// <param name='p_nCount'>
	/// 반복 횟수
	/// </param>
	public static string RepeatStr(string p_str, int p_nCount)
	{		
		StringBuilder _result = new StringBuilder(string.Empty);
		
		for(int i = 0; i < p_nCount; ++i)
			_result.Append(p_str);
		
		return _result.ToString();
	}

	public static bool IsKorean( char c )
	{ 
		// True for characters in either of two inclusive code-point ranges.
		if( ( c >= 44032 && c <= 55203 ) || ( c >= 12593 && c <= 12686 ) )
		{
			return true; 	
		}
		return false;	
	}

	/// <summary>
	/// Each character that passes IsKorean adds one extra unit, so a three-character string with
	/// two Korean characters gives 3 + 2 = 5.
	/// </summary>
	public static int GetLenString( string p_strData )
	{		
		int len = 0;
		for(int i =0; i < p_strData.Length; ++i)
		{
			if(IsKorean( System.Convert.ToChar(p_strData[i]) ) == true)
				++len;
		}
		
		return p_strData.Length + len;
	}
	
	/// <summary>
	/// 구분자로 나뉜 버전 문자열을 숫자로 변환해서 반환함.
	/// </summary>
	/// <returns>
	/// 구분된 문자열들을 자릿수로 합쳐진 숫자를 반환
	/// </returns>
	/// <param name='p_version'>
	/// 구분자로 나뉜 버전 스트링
	/// </param>
	/// <param name='p_verSep'>
	/// 버전을 표시한 구분자
	/// </param>
	public static int ConvertVerToInt(string p_version, string p_verSep = ".")
	{		
		string[] strAry = p_version.Split(new string[] {p_verSep}, System.StringSplitOptions.RemoveEmptyEntries);
		int len = strAry.Length;

		int ver = 0;
		for(int i =0; i < len; ++i)
		{		
			ver += (int)Mathf.Pow(10.0f, len - i - 1) * System.Convert.ToInt32(strAry[i]);
		}
		return ver;
	}
	
	/// <summary>
	/// Puts the separator between every digit, so 123 gives "1.2.3".
	/// </summary>
	public static string ConvertIntToVer(int p_nNum, string p_verSep = ".")
	{
		string strNum = System.Convert.ToString(p_nNum);
		string result = string.Empty;
		for(int i=0; i < strNum.Length - 1; ++i)
		{
			result += strNum.Substring(i, 1);
			result += p_verSep;
		}
		
		result += strNum.Substring(strNum.Length - 1, 1);
		
		return result;
	}
	
	/// <summary>
	/// Compares the parts as numbers from the left, treating missing parts as 0. "1.2" against
	/// "1.2.0" is false, and "1.9" against "1.10" is true because 9 &lt; 10. A non-numeric part
	/// throws from Convert.ToInt32.
	/// </summary>
	public static bool IsNeedUpdate(string curVer, string updateVer)
	{
		string[] curAry = curVer.Split(new string[] {"."}, System.StringSplitOptions.RemoveEmptyEntries);
		string[] updAry = updateVer.Split(new string[] {"."}, System.StringSplitOptions.RemoveEmptyEntries);
		int len = System.Math.Max(curAry.Length, updAry.Length);
		for(int i = 0; i < len; ++i)
		{
			int cur = i < curAry.Length ? System.Convert.ToInt32(curAry[i]) : 0;
			int upd = i < updAry.Length ? System.Convert.ToInt32(updAry[i]) : 0;
			if(cur != upd)
				return cur < upd;
		}
		return false;
	}
	
	public static string ConvertNewlineContent(string p_strdata)
	{
		// Replaces the two-character text backslash-n, not an actual newline character.
		return p_strdata.Replace( "\\n", System.Environment.NewLine );
	}
	
	/// <summary>
	/// 패턴문자열들을 증가문자열 포멧으로 치환하는 함수 
	/// </summary>
	/// <param name='p_sound_info'>
	/// 치환하고자하는 문자열
	/// </param>
	/// <param name='p_pattern'>
	/// 패턴 스트링
	/// </param>
	public static string ReplaceIncreasePattern(string p_sound_info, string p_pattern, int p_start_idx = 0, string[] p_color_ary = null, string[] p_formatAry = null)
	{		
		Regex pattern = new Regex(p_pattern);
		System.Text.RegularExpressions.Match match = pattern.Match(p_sound_info);
		
		int idx = p_start_idx;
		string ruleSeq = string.Empty;
		while (match.Success) 
		{	
			if(p_formatAry == null || p_formatAry.Length <= idx)
			{
				ruleSeq = "{" + idx + "}";
			}
			else
			{
				ruleSeq = "{" + idx + p_formatAry[idx] + "}";
			}
			if(p_color_ary != null && idx < p_color_ary.Length)
			{
				ruleSeq = string.Format("[{0}]{1}[-]", p_color_ary[idx], ruleSeq);
			}
			p_sound_info = string.Format("{0}{1}{2}", p_sound_info.Substring(0, match.Index)
			                             , ruleSeq
			                             ,p_sound_info.Substring(match.Index + match.Value.Length));
			
			match = pattern.Match(p_sound_info);
			
			idx++;
		}
		
		return p_sound_info;
	}

	/// <summary>
	/// The regex is the current index followed by p_pattern, so numbered tokens are replaced in
	/// order and the loop stops at the first number that is not found. With pattern "%" and start
	/// 1, "1% and 2%" becomes "{1} and {2}".
	/// </summary>
	public static string ReplaceIncreasePattern2(string p_sound_info, string p_pattern, int p_start_idx = 0, string[] p_color_ary = null, string[] p_formatAry = null)
	{		
		int idx = p_start_idx;
		Regex pattern = new Regex(idx + p_pattern);
		System.Text.RegularExpressions.Match match = pattern.Match(p_sound_info);
		
		string ruleSeq = string.Empty;
		while (match.Success) 
		{	
			if(p_formatAry == null || p_formatAry.Length <= idx)
			{
				ruleSeq = "{" + idx + "}";
			}
			else
			{
				ruleSeq = "{" + idx + p_formatAry[idx] + "}";
			}
			if(p_color_ary != null && idx < p_color_ary.Length)
			{
				ruleSeq = string.Format("[{0}]{1}[-]", p_color_ary[idx], ruleSeq);
			}
			p_sound_info = string.Format("{0}{1}{2}", p_sound_info.Substring(0, match.Index)
			                             , ruleSeq
			                             ,p_sound_info.Substring(match.Index + match.Value.Length));
			
			++idx;
			pattern = new Regex(idx + p_pattern);
			match = pattern.Match(p_sound_info);			
		}

		return p_sound_info;
	}

    /// <summary>
    /// 문자열을 암호화 한다
    /// </summary>
    /// <param name="p_key">암호화 키</param>
    /// <param name="p_iv">벡터 값</param>
	public static string ToEncrypt(string p_Data, byte[] p_key, byte[] p_iv)
	{
		// DES needs an 8-byte key; the IV is not checked here.
		if (p_key.Length != 8)
		{
			throw new Exception("StringUtil>ToEncrypt Exception: Key length must be 8 byte");
		}
		
		DESCryptoServiceProvider _des = new DESCryptoServiceProvider();
		_des.Key = p_key;
		_des.IV = p_iv;
		MemoryStream _memStream = new MemoryStream();
		CryptoStream _crptoStream = new CryptoStream(_memStream, _des.CreateEncryptor(), CryptoStreamMode.Write);
		
		// Errors are logged and swallowed, so the result can be the Base64 of partial or empty
		// output.
		try
		{	
			byte[] _encText = Encoding.UTF8.GetBytes(p_Data.ToCharArray());
			_crptoStream.Write(_encText, 0, _encText.Length);
			_crptoStream.FlushFinalBlock();
			
		}catch(Exception _e)
		{
			string _errMsg = _e.Message;
			Debug.Log("StringUtil>ToEncrypt Exception :" + _errMsg);
		}
		
		return Convert.ToBase64String(_memStream.ToArray());
	}
	
    /// <summary>
    /// 암호화된 문자열을 복호화하는 함수
    /// </summary>
    /// <param name="p_key">키</param>
    /// <param name="p_iv">벡터값</param>
	public static string ToDecrypt(string p_Data, byte[] p_key, byte[] p_iv)
	{
		DESCryptoServiceProvider _des = new DESCryptoServiceProvider();
		_des.Key = p_key;
		_des.IV = p_iv;
		MemoryStream _memStream = new MemoryStream();
		CryptoStream _crptoStream = new CryptoStream(_memStream, _des.CreateDecryptor(), CryptoStreamMode.Write);
		
		try
		{						
			byte[] _decData = Convert.FromBase64String( p_Data );
			_crptoStream.Write(_decData, 0, _decData.Length);
			_crptoStream.FlushFinalBlock();
			
		}catch(Exception _e)
		{
			string _errMsg = _e.Message;
			Debug.Log( "StringUtil>ToDecrypt Exception :" + _errMsg);
		}
				
		return Encoding.UTF8.GetString( _memStream.ToArray( ) );
	}
}
