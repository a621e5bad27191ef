/*
 * A List<Cookie> with its own Parse and Add; Parse steps through "name=value;" pairs from the
 * start, trimming each name into one working Cookie, and returns once no '=' or ';' follows.
 */
using System;
using System.Collections.Generic;

namespace Lorvotor.Net
{
	public class CookieContainer : List<Cookie>
	{
		public void Parse(string text)
		{
			int pos = 0;
			Cookie cookie = new Cookie();

			while ( true )
			{	 
				int end = text.IndexOf( '=', pos );

				if ( end < 0 )
					return;

				cookie.Name = text.Substring( pos, end - pos ).Trim();

				end ++;
				int end2 = text.IndexOf(';', end );
				if ( end2 < 0 )
					return;

				pos = end2 + 1;
			}
		}
		public void Add(Cookie cookie)
		{
		}
	}

}
