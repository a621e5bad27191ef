/*
 * Holds an HTTP response and its body text together; both properties are plain get/set with no
 * checks.
 */
using System.Net;

namespace Lorvotor._2ch
{
	public class _2chResponse
	{
		private HttpWebResponse m_Response;
		private string m_Body;

		/// <summary>
		/// サーバからもらった情報
		/// </summary>
		public HttpWebResponse Response
		{
			get { return m_Response; }
			set { m_Response = value; }
		}

		/// <summary>
		/// サーバから得た本文
		/// </summary>
		public string Body
		{
			get { return m_Body; }
			set { m_Body = value; }
		}

	}
}
