using System.Windows.Forms;

namespace belnoro.Windows.Y2BrowserBox
{
    /// <summary>
    /// ブラウザ表示ボックス
    /// </summary>
    public class Y2BrowserBox : Control
    {
    }
}
