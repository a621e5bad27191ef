/*
 * Holds one HTTP cookie and converts between header text and Cookie objects: Parse reads a single
 * Set-Cookie value into name, value, path and expiry, and the static ToString joins the unexpired
 * cookies of a list into a request Cookie string. Expiry is judged against local time on every
 * read of Expired.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lorvotor.Net
{
	public class Cookie
	{
		private string m_Name = "";
		private string m_Value = "";
		private string m_Path = "";
		
		// A cookie that names no expiry lasts the session, so it never reads as expired.
		private DateTime m_Expires = DateTime.MaxValue;

		/// <summary>
		/// Stores the four parts as given, without checks.
		/// </summary>
		public Cookie(string name, string value, string path, DateTime expires)
		{
			m_Name = name;
			m_Value = value;
			m_Path = path;
			m_Expires = expires;
		}
		/// <summary>
		/// Leaves name, value and path empty and the expiry at DateTime.MaxValue, the state Parse
		/// starts from.
		/// </summary>
		public Cookie()
		{
		}


		public static Cookie Parse(string set_cookie)
		{
			Cookie cookie = new Cookie();
			string[] texts = set_cookie.Split(';');
			foreach ( string t in texts )
			{
				// Only pieces with exactly one '=' are read, so flags such as secure, and values
				// that themselves contain '=', are skipped.
				string[] values = t.Split('=');
				if ( values.Length == 2 )
				{
					string name = values[0].Trim();
					string value = values[1].Trim();
					// Attribute names match case-insensitively; expires goes through
					// DateTime.Parse, which throws on text it cannot read.
					if ( name.Equals( "expires" , StringComparison.CurrentCultureIgnoreCase) )
						cookie.Expires = DateTime.Parse( value );
					else if ( name.Equals( "path" , StringComparison.CurrentCultureIgnoreCase) )
						cookie.Path = value;
					else if ( name.Equals( "domain" , StringComparison.CurrentCultureIgnoreCase) )
						continue;
					else 
					{
						// Any other pair is taken as the cookie itself, so with several the last
						// wins; "sid=abc; path=/" gives Name sid, Value abc, Path /.
						cookie.Name = name;
						cookie.Value = value;
					}
				}
			}
			return cookie;
		}


		/// <summary>
		/// Two live cookies a=1 and b=2 give "a=1;b=2;"; expired ones are left out, and an empty
		/// list gives an empty string.
		/// </summary>
		public static string ToString(List<Cookie> list)
		{
			StringBuilder sb = new StringBuilder();

			foreach ( Cookie c in list )
			{
				if ( !c.Expired )
				{
					sb.Append( string.Format("{0}={1};", c.Name, c.Value));
				}
			}

			return sb.ToString();
		}

		public string Name
		{
			get { return m_Name;    }
			set { m_Name = value; }
		}

		public string Value
		{
			get { return m_Value;    }
			set { m_Value = value; }
		}

		public string Path
		{
			get { return m_Path;    }
			set { m_Path = value; }
		}


		public DateTime Expires
		{
			get { return m_Expires;    }
			set { m_Expires = value; }
		}

		public bool Expired
		{
			get
			{
				// Compared with local DateTime.Now at each read, so a stored cookie becomes
				// expired once its time passes.
				return ( m_Expires < DateTime.Now );
			}
		}

	}
}
