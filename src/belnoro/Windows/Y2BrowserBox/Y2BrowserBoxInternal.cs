/*
 * Holds state for the inner control of a Y2BrowserBox: the owning box, a Y2BrowserManager and a
 * stored row count, all plain get/set fields with no side effects. Its Parent property hides
 * Control.Parent and returns that box.
 */
using System.Windows.Forms;
using Lorvotor.Internet;

namespace belnoro.Windows.Y2BrowserBox
{
    class Y2BrowserBoxInternal : Control
    {
        private Y2BrowserBox m_Parent;
        private Y2BrowserManager m_BrowserManager;
        private int m_DisplayLines;

        public Y2BrowserBoxInternal(Y2BrowserBox parent)
        {
            m_Parent = parent;
        }

        public Y2BrowserBox Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }

        public Y2BrowserManager BrowserManager
        {
            get { return m_BrowserManager; }
            set { m_BrowserManager = value; }
        }

        public int DisplayLines
        {
            get { return m_DisplayLines; }
            set { m_DisplayLines = value; }
        }
    }
}
