/*
 * Splits a raw HTTP response text into a status code, a header dictionary and a body, cutting at
 * the first HTML opening tag.
 */
using System;
using System.Collections.Generic;
using Lorvotor.Common;

namespace Lorvotor.Net
{	
    public class HttpResult
	{
		private int m_Code = 0;
		public int Code { get { return m_Code; } set { m_Code = value; } }
		private Dictionary<string, string> m_Headers = new Dictionary<string,string>();
		public Dictionary<string, string> Headers { get { return m_Headers; } set { m_Headers = value; } }
		private string m_Body = "";
		public string Body { get { return m_Body; } set { m_Body = value; } }

        public static HttpResult Parse(string raw)
        {
			HttpResult result = new HttpResult();
            // The lowercase tag is tried first. Everything before the tag is the header block, and
            // the tag itself starts Body.
            int index = StrUtil.IndexOf(raw, "<html>");
            if (index < 0) {
                index = StrUtil.IndexOf(raw, "<HTML>");
            }
            if (index >= 0)
            {
                string headers = raw.Substring(0, index);
				result.ParseHeaders(headers);
				result.Body = raw.Substring(index);
			 	return result;
			}
			// Without either tag, the result carries Code -1, empty Headers and an empty Body.
			result.Code = -1;
			return result;
        }


		/// <summary>
		/// Stops at the last CRLF, so any text after it is ignored; of a header name given twice
		/// the last value is kept.
		/// </summary>
		protected void ParseHeaders(string raw)
		{
			int pos = 0;
			
			bool isFirst = true;
			while (true)
			{
				int crlf = raw.IndexOf("\r\n", pos);
				if (crlf < 0) return;

				string line = raw.Substring(pos, crlf - pos);

				if (isFirst)
				{
					isFirst = false;
					// The status digits sit at fixed offsets 9 to 11, so "HTTP/1.0 200 OK" gives
					// 200. A shorter or non-numeric line throws out of Parse.
					Code = int.Parse(line.Substring(9, 3));	// HTTP/1.0 200 OK
				}
				else
				{
					int del = line.IndexOf(':');
					if (del >= 0)
					{
						// Only the value is trimmed, so the name keeps any spaces before the
						// colon. Lines without a colon are skipped.
						string key = line.Substring(0, del);
						string val = line.Substring(del + 1);
						val = val.Trim();
						Headers[key] = val;
					}
				}

				pos = crlf + 2;
			}
		}

		protected HttpResult()
		{
		}
	}
}
