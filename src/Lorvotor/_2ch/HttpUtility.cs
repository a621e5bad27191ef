/*
 * Forwards URL encoding and HTML decoding to System.Web.HttpUtility, and builds the Cookie header
 * value that is sent back from Set-Cookie headers.
 */
using System;
using System.Text;

namespace Lorvotor._2ch
{
	/// <summary>
	/// HTTP関連のユーティリティ
	/// </summary>
	public static class HttpUtility
	{
		public static string UrlEncode(string s, Encoding e)
		{
			return System.Web.HttpUtility.UrlEncode(s, e);
		}

		public static string HtmlDecode(string s)
		{
			return System.Web.HttpUtility.HtmlDecode(s);
		}

		/// <summary>
		/// Set-Cookieヘッダから送り返すクッキー("name=value; "の並び)を作る
		/// </summary>
		/// <returns>クッキーが無い場合はnull</returns>
		public static string ParseCookie(string[] setCookies)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string setCookie in setCookies)
			{
				// Only the text before the first semicolon is kept; that is the name=value pair.
				// Attributes that follow it are dropped.
				string pair = setCookie.Split(';')[0].Trim();
				int eq = pair.IndexOf('=');
				// A pair with no equals sign, or with an empty name, is skipped.
				if (eq <= 0)
				{
					continue;
				}
				string name = pair.Substring(0, eq).Trim().ToLower();
				// A leading pair whose name matches an attribute keyword, compared
				// case-insensitively, is skipped. Duplicate names are not merged. For example,
				// "a=1; path=/" and "b=2" give "a=1; b=2; ".
				if (name == "expires" || name == "path" || name == "domain" || name == "max-age")
				{
					continue;
				}
				sb.Append(pair + "; ");
			}
			return sb.Length == 0 ? null : sb.ToString();
		}
	}
}
