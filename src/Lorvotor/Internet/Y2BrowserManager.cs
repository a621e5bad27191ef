using System;

namespace Lorvotor.Internet
{
	/// <summary>
	/// ブラウザ管理
	/// </summary>
	public class Y2BrowserManager
	{
	}
}
