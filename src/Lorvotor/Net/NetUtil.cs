/*
 * P/Invoke wrappers for a native connection library; ConnectForUrl reports true when CanConnect
 * already succeeds or Connect, given a timeout of 30000, returns 0.
 */
using System.Runtime.InteropServices;

namespace Lorvotor.Net
{
	/// <summary>
	/// Wrappers over native connection helpers in lorvotor32.dll.
	/// </summary>
	public static class NetUtil
	{
		[DllImport("lorvotor32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool CanConnect(string lpszPath);	

		[DllImport("lorvotor32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern int Connect(string lpszPath, int timeout);

		[DllImport("lorvotor32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern int Disconnect(int timeout); 

		public static bool ConnectForUrl(string url)
		{
			if(!CanConnect(url))
			{
				// Any nonzero result from Connect counts as failure.
				if(Connect(url, 30000) != 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
