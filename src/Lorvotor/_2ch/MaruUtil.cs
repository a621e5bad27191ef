/*
 * Logs in by posting the ID and password to the login endpoint and splitting the reply into a user
 * agent and a session. It also splits a cached "useragent:session" string back into those parts.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Lorvotor._2ch
{
	/// <summary>
	/// 2ちゃんねるビューア(●)のログイン
	/// </summary>
	public static class MaruUtil
	{
		public const string LoginUrl = "http://2chv.tora3.net/futen.cgi";

		/// <summary>
		/// ●のセッションを取得する
		/// </summary>
		/// <param name="session">IDかパスワードが違う場合は"ERROR"、通信できない場合は""</param>
		public static bool GetSession(string id, string pass, out string session, out string userAgent)
		{
			// The outputs start empty, so a thrown exception leaves both empty. GetSession returns
			// false for every failure.
			session = "";
			userAgent = "";
			try
			{
				// Both values are URL-encoded with MS932 before being sent as a form body. The
				// form body itself contains only ASCII characters.
				byte[] post = Encoding.ASCII.GetBytes("ID=" + HttpUtility.UrlEncode(id, _2chManager.MS932)
					+ "&PW=" + HttpUtility.UrlEncode(pass, _2chManager.MS932));
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(LoginUrl);
				request.Method = "POST";
				request.UserAgent = "DOLIB/1.00";
				request.Headers.Add("X-2ch-UA", "Y2/" + _2chManager.Y2_VERSION);
				request.ContentType = "application/x-www-form-urlencoded";
				// HttpWebRequest requires ContentLength before GetRequestStream is called when the
				// body is written this way.
				request.ContentLength = post.Length;
				using (Stream s = request.GetRequestStream())
				{
					s.Write(post, 0, post.Length);
				}
				string body;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader r = new StreamReader(response.GetResponseStream(), _2chManager.MS932))
				{
					body = r.ReadToEnd().Trim();
				}
				// SESSION-ID=ユーザーエージェント:セッション
				const string prefix = "SESSION-ID=";
				if (!body.StartsWith(prefix))
				{
					return false;
				}
				body = body.Substring(prefix.Length);
				if (body.StartsWith("ERROR"))
				{
					session = "ERROR";
					return false;
				}
				// The user agent is everything before the first colon, and the session is
				// everything after it. A body of "SESSION-ID=X:abc" gives "X" and "abc". A missing
				// colon, or a colon in first position, fails.
				int colon = body.IndexOf(':');
				if (colon <= 0)
				{
					return false;
				}
				userAgent = body.Substring(0, colon);
				session = body.Substring(colon + 1);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// キャッシュされた"ユーザーエージェント:セッション"を読み戻す
		/// </summary>
		public static void SplitSession(string cached, out string session, out string userAgent)
		{
			session = "";
			userAgent = "";
			if (cached == null)
			{
				return;
			}
			cached = cached.Trim();
			int colon = cached.IndexOf(':');
			if (colon <= 0)
			{
				return;
			}
			// UpdateMaruSessionと同じく、セッションはユーザーエージェント付きのまま持つ
			session = cached;
			userAgent = cached.Substring(0, colon);
		}
	}
}
