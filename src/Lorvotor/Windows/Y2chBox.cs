/*
 * A scrolling view of a thread's posts. The outer control lays out a panel holding a
 * Y2chBoxInternal beside a vertical scroll bar, and keeps a Y2chDat that it and the inner control
 * both read. Bytes received are decoded as MS932 and appended to the dat, which wraps them into
 * shown lines at the panel width; the view then either repaints or refreshes its scroll range.
 * Navigation methods move the inner control's top line by lines, pages or posts, and Up and Down
 * move the selection within the visible lines. DisplayColumnInfo is a separate cloneable record of
 * one column's settings that can be read from XML.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ThreadT = System.Threading.Thread;

using Lorvotor._2ch;
using belnoro;
using belnoro.Windows.Uc;
using Lorvotor.Windows;
using Lorvotor.Common;

using Regex = System.Text.RegularExpressions.Regex;
using Match = System.Text.RegularExpressions.Match;
using Capture = System.Text.RegularExpressions.Capture ;
namespace Lorvotor.Windows {
	public class Y2chBox : Control{
		//------
		// PRIVATE
		//------
		internal Y2chDat m_Dat;
		internal Panel m_Panel;
		internal VScrollBar m_VScrollBar;
		/// <summary>
		/// Draws the lines and holds the scroll position and the selection; this control's font and
		/// colour properties are forwarded to it.
		/// </summary>
		internal Y2chBoxInternal m_Internal;
		internal Lorvotor._2ch.ThreadInfo m_Info;
		private Color m_HeaderColor = Color.Green;
		private Color m_LinkColor = Color.Blue;
		private Color m_SelectedBackColor = Color.LightGray;
		/// <summary>
		/// Stays false until the constructor has built the child controls. Until then OnResize
		/// returns at once, so a resize raised earlier, such as by the Size assignment at the start
		/// of the constructor, never touches the panel or scroll bar before they exist.
		/// </summary>
		private bool m_Initialized;
		/// <summary>
		/// Height of one text line, taken from the font measure in the constructor, in Update and
		/// in OnResize.
		/// </summary>
		private int m_ItemHeight;

		//------
		// PUBLIC
		//------
		public Lorvotor._2ch.ThreadInfo Info {
			get { return m_Info; }
			// Setting a thread picks the dat's board type from the thread's board info; setting
			// null empties the view through Clear, which also clears the dat and returns to the
			// top line.
			set {
				m_Info = value;
				if(value != null){
					if(m_Info.BoardInfo.IsMachiBbs){
						m_Dat.BbsType = Y2chBbsType.MachiBbs;
					}
					else{
						m_Dat.BbsType = Y2chBbsType.Bbs2ch;
					}
				}
				else{
					Clear();
				}
			}
		}
		/// <summary>
		/// Font and both colours live on the inner control that draws the text; this control only
		/// passes them through.
		/// </summary>
		public override Font Font {
			get { return m_Internal.Font; }
			set { m_Internal.Font = value; }
		}
		public override Color ForeColor {
			get { return m_Internal.ForeColor; }
			set { m_Internal.ForeColor = value; }
		}
		public override Color BackColor {
			get { return m_Internal.BackColor; }
			set { m_Internal.BackColor = value; }
		}
		public int TopLine {
			set { m_Internal.TopShowLine = value; }
			get { return m_Internal.TopShowLine; }
		}
		/// <summary>
		/// Counts wrapped lines in the dat, not posts.
		/// </summary>
		public int Lines {
			get { return m_Dat.ShowLineCount; }
		}
		public int DisplayLines {
			get { return m_Internal.DisplayLines; }
		}
		public Y2chDat Dat {
			set {
				// The inner control and its selection draw from the same dat.
				m_Dat = value;
				m_Internal.m_Dat = value;
				m_Internal.SelectedInfo = new Y2chSelectedInfo(value);
			}
			get { return m_Dat; }
		}
		public int ItemHeight {
			get { return m_ItemHeight; }
		}
		public Color HeaderColor {
			get { return m_HeaderColor; }
			set { m_HeaderColor = value; }
		}
		public Color LinkColor {
			get { return m_LinkColor; }
			set { m_LinkColor = value; }
		}
		public Color SelectedBackColor {
			get { return m_SelectedBackColor; }
			set { m_SelectedBackColor = value; }
		}
		public int CurResNo {
			get{ return m_Internal.Position.ResNo; }
		}
		public Y2chSelectedInfo SelectedInfo {
			get{ return m_Internal.SelectedInfo;}
		}
		public Y2chBbsType BbsType {
			get{ return m_Dat.BbsType;}
			set{ m_Dat.BbsType = value; }
		}
		//---------------------
		// Y2chBox::Y2chBox
		//---------------------
		public Y2chBox() {
			// Size
			this.Size = new Size(240, 240);
			// UIパーツ生成
			m_Panel = new Panel();
			m_VScrollBar = new VScrollBar();
			m_Internal = new Y2chBoxInternal(this);
			// アンカー
			m_Panel.Anchor       = AnchorStyles.Top | AnchorStyles.Left;
			m_VScrollBar.Visible = true;
			m_Internal.Anchor    = AnchorStyles.Top | AnchorStyles.Left;
			// サイズ調整
			// かなりやっつけ？
			if(!Lorvotor.Common.Util.InDesigner){
				// At 96 logical pixels per inch, the scroll bar takes the system's vertical scroll
				// bar width; at other settings it keeps its default width. The same check runs
				// again once the window handle exists.
				int dpix = Win32.GetDeviceCaps(IntPtr.Zero, Win32.LOGPIXELSX);
				int width = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
				if(dpix == 96){
					m_VScrollBar.Width = width;
				}
			}
			// 親子関係
			this.Controls.Add(m_Panel);
			this.Controls.Add(m_VScrollBar);
			m_Panel.Controls.Add(m_Internal);
			// dat初期化
			m_Dat = new Y2chDat();
			// The dat is first wrapped at the control's full width; OnResize below wraps it again
			// at the panel width if that width differs.
			m_Dat.Update(this.Font, Width);
			m_Internal.m_Dat = this.m_Dat;
			m_Internal.SelectedInfo = new Y2chSelectedInfo(m_Dat);
			// Keys pressed in the inner control, which is the one that holds the focus, are raised
			// again as this control's KeyDown.
			m_Internal.KeyDown += new KeyEventHandler(m_Internal_KeyDown);

			TextMeasure measure = TextMeasure.GetMeasure(Font);
			m_ItemHeight = measure.FontHeight;

			HandleCreated += new EventHandler(Y2chBox_HandleCreated);
			// Set before the OnResize call so that this call lays out the scroll bar, the panel
			// and the inner control.
			this.m_Initialized = true;
			// サイズ調整
			OnResize(new System.EventArgs());
		}
		private void m_Internal_KeyDown(object sender, KeyEventArgs e) {
			OnKeyDown(e);
		}

		private void Y2chBox_HandleCreated(object sender, EventArgs e) {
			if(!Lorvotor.Common.Util.InDesigner){
				int dpix = Win32.GetDeviceCaps(IntPtr.Zero, Win32.LOGPIXELSX);
				int width = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
				if(dpix == 96){
					m_VScrollBar.Width = width;
				}
			}
		}
		//-----------------
		// Y2chBox::AppendDat
		//-----------------
		public void AppendDat(byte[] buff, int start, int count){
			// The dat is handed the current thread before it parses. Text starting with "+OK"
			// loses everything up to its first newline; with no newline, IndexOf gives -1, the
			// substring starts at 0, and the whole text is kept.
			m_Dat.Info = Info;
			int oldShowLineCount = m_Dat.ShowLineCount;
			string data = _2chManager.MS932.GetString(buff, start, count);
			if(data.StartsWith("+OK")){
				data = data.Substring(data.IndexOf('\n') + 1);
			}
			m_Dat.AppendDat(data);
			// Repaint only if the old end of the dat was on screen, because only then can new
			// lines appear in view. For example, top 10 with 20 lines shown and 25 old lines gives
			// 25 <= 30, so the view repaints; otherwise only the scroll range is refreshed.
			if(oldShowLineCount <= (m_Internal.TopShowLine + m_Internal.DisplayLines)){
				m_Internal.Invalidate();
			}
			else{
				m_Internal.UpdateScrollInfo();
			}
		}
		
		public void AppendDatAndShowRes(byte[] buff, int start, int end, int res_no){
			m_Dat.Info = Info;
			// end is inclusive: start 0 and end 9 decode 10 bytes.
			string data = _2chManager.MS932.GetString(buff, start, end - start + 1);
			if(data.StartsWith("+OK")){
				data = data.Substring(data.IndexOf('\n') + 1);
			}
			m_Dat.AppendDat(data);
			int idx = m_Dat.ResToShowLine(res_no);
			m_Internal.TopShowLine = idx;

			m_Internal.Invalidate();
		}

		//---------------
		// Y2chBox::Clear
		//---------------
		public void Clear(){
			m_Info = null;
			m_Dat.Clear();
			m_Internal.TopShowLine = 0;
			m_Internal.Invalidate();
		}

		//----------------
		// Y2chBox::Update
		//----------------
		public void Update(Font f){
			this.Font = f;
			m_Dat.Update(f, m_Panel.Width);
			m_ItemHeight = m_Dat.Measure.FontHeight;
			// The lines are wrapped anew, so the top line is found again from its post, as on a resize.
			m_Dat.ResToShowLine(m_Internal.Position);
			m_Internal.UpdateScrollInfo();
		}
		//**********************************************
		// >>SCROLL FUNCTION<<
		//**********************************************

		//-------------------
		// Y2chBox::Scroll
		//-------------------
		public void Scroll(int diff){
			// Moves by shown lines, not posts; a negative diff scrolls up.
			m_Internal.TopShowLine += diff;
		}

		//-----------------------
		// Y2chBox::JumpRes
		//-----------------------
		public void JumpRes(int res_no){
			// Numbers past the last post are clamped to the last post, and numbers before the
			// first to the first; a negative line index means the post has no shown line, and the
			// view stays where it is.
			if(res_no > Dat.MaxResNo){ res_no = Dat.MaxResNo;}
			// ResNum is checked first so that Items[0] is never read from an empty dat.
			if(Dat.ResNum > 0 && res_no < Dat.Items[0].ResNo){ res_no = Dat.Items[0].ResNo;}

			int idx = m_Dat.ResToShowLine(res_no);
			if(idx < 0){ return;}
			this.TopLine = idx;
		}
		//------------------
		// Y2chBox::JumpRelativeRes
		//------------------
		public void JumpRelativeRes(int diff){
			// A null result means there is no current position, and then the view does not move.
			Y2chRes res = GetRelativeRes(diff);
			if(res == null){return;}
			
			int idx  = m_Dat.ResToShowLine(res.ResNo);
			if(idx >= 0){
				TopLine = idx;
			}
		}
		//------------------
		// Y2chBox::GetRelativeRes
		//------------------
		public Y2chRes GetRelativeRes(int diff){
			if(m_Internal.Position == null){return null;}

			// The target is diff posts away from the current one, clamped to 1..MaxResNo. At post
			// 5 with diff 1 the scan starts at 6; a diff of 0 takes the forward branch, so the
			// current post is returned if it is visible.
			int target_no = m_Internal.Position.ResNo + diff;
			if(target_no < 1          ){ target_no = 1;}
			if(target_no > m_Dat.MaxResNo){ target_no = m_Dat.MaxResNo;}

			if(diff >= 0){
				// 次の有効レス
				for(int i = target_no ; i < m_Dat.MaxResNo ; i++){
					Y2chRes res = m_Dat.GetRes(i);
					if(res != null && res.Visible){
						return res;
					}
				}
				// When the forward scan finds no visible post, the last item is returned; the
				// backward scan falls back to the first item in the same way.
				return m_Dat.Items[m_Dat.Items.Count - 1];
			}
			// 前の有効レス
			for(int i = target_no ; i >= 1 ; i--){
				Y2chRes res = m_Dat.GetRes(i);
				if(res != null && res.Visible){
					return res;
				}
			}
			return m_Dat.Items[0];
		}

		//**********************************************
		// >>LongResPaging<<
		//**********************************************
		//---------------
		// Y2chBox::JumpNextRes
		//---------------
		public void JumpNextRes(){
			// Without long post paging, each call simply moves to the next visible post.
			if(!_2chManager.Instance.Config.LongResPaging){
				JumpRelativeRes(1);
				return;
			}

			Y2chRes res = m_Dat.GetRes(m_Internal.Position.ResNo);
			if(res == null){return;}
			int topLine    = res.ShowLine;
			int bottomLine = topLine + res.ShowLineCount;
			// The current post covers lines from topLine up to, but not including, bottomLine;
			// nextPage is the first line below the view.
			int nextPage = m_Internal.Position.LineIndex + this.DisplayLines;

			// 指定レスの半分より下に次ページが入ってくるなら、１ページスクロールする。
			if(bottomLine > nextPage){
				Scroll(this.DisplayLines);
				return;
			}

			// 末尾行だったら何もしない
			if(bottomLine >= this.m_Dat.ShowLineCount){return;}

			// でなければ、次レスに行く
			JumpRelativeRes(1);
		}

		//---------------
		// Y2chBox::JumpPrevRes
		//---------------
		public void JumpPrevRes(){
			Y2chRes res = m_Dat.GetRes(m_Internal.Position.ResNo);
			if(res == null){return;}
			int topLine = res.ShowLine;

			if(_2chManager.Instance.Config.LongResPaging){
				// 指定レスの上側(半分より上）であれば前ページスクロール
				if(topLine < m_Internal.Position.LineIndex - this.DisplayLines){
					Scroll(-this.DisplayLines);
					return;
				}
			}
			// 先頭行ならひとつ上に行く
			if(topLine == m_Internal.Position.LineIndex){
				// 前レスの最終行が表示されていなければ行っていい
				if(!_2chManager.Instance.Config.LongResPaging){
					this.JumpRelativeRes(-1);
					return;
				}
				// 前レスが有効である
				Y2chRes prev = GetRelativeRes(-1);
				// When the previous post is longer than a page, the view sits at res.ShowLine, so
				// this scroll is exactly one page up, showing the lines just above the current
				// post instead of jumping to the start of the previous one.
				if(prev.ShowLineCount > DisplayLines){
					topLine = res.ShowLine - DisplayLines;
					Scroll(topLine - m_Internal.Position.LineIndex);
					return;
				}
				JumpRelativeRes(-1);
				return;
			}
			else{
				// The view top lies inside the current post and within a page of its start, so the
				// view scrolls back to the post's first line.
				Scroll(topLine - m_Internal.Position.LineIndex);
			}
		}
		//**********************************************
		// >>FOCUS_SCROLL<<
		//**********************************************
		//-----------------
		// Y2chBox::Up
		//-----------------
		public void Up(){
			// The visible range runs from the top line to the last line on screen, clamped to the
			// dat's last line. For example, top 90 with 20 lines shown and 100 lines in all gives
			// 109, which is cut to 99.
			int top  = m_Internal.Position.LineIndex;
			int last = top + this.DisplayLines - 1;
			if(last >= m_Dat.ShowLineCount){last = m_Dat.ShowLineCount - 1;}
			// If the selection moved within that range, the old selection's lines are repainted,
			// and the new selection's lines too unless they are the same lines. If the selection
			// did not move, the view scrolls one line instead.
			if(this.SelectedInfo.SelectNext(top, last, false, false)){
				Y2chSelectedInfo old = this.SelectedInfo.OldInfo;
				if(old != null){
					m_Internal.UpdateSelectedLines(old.ShowLine, old.ShowLineCount);
					if(old.ShowLine != this.SelectedInfo.ShowLine
						|| old.ShowLineCount != this.SelectedInfo.ShowLineCount){
						m_Internal.UpdateSelectedLines(this.SelectedInfo.ShowLine, this.SelectedInfo.ShowLineCount);
					}
				}
			}
			else{
				Scroll(-1);
			}
		}
		//-----------------
		// Y2chBox::Down
		//-----------------
		public void Down(){
		int top   = m_Internal.Position.LineIndex;
			int last = top + this.DisplayLines - 1;
			if(last >= m_Dat.ShowLineCount){last = m_Dat.ShowLineCount - 1;}
			// Works as Up does, except that SelectNext gets true as its third argument and the
			// fallback scroll is one line down.
			if(this.SelectedInfo.SelectNext(top, last, true, false)){
				Y2chSelectedInfo old = this.SelectedInfo.OldInfo;
				if(old != null){
					m_Internal.UpdateSelectedLines(old.ShowLine, old.ShowLineCount);
					if(old.ShowLine != this.SelectedInfo.ShowLine
						|| old.ShowLineCount != this.SelectedInfo.ShowLineCount){
						m_Internal.UpdateSelectedLines(this.SelectedInfo.ShowLine, this.SelectedInfo.ShowLineCount);
					}
				}
			}
			else{
				Scroll(1);
			}
		}
		//**********************************************
		// >>OVERRIDE<<
		//**********************************************
		//-----------------
		// Y2chBox::OnResize
		//-----------------
		protected override void OnResize(EventArgs e){
			base.OnResize(e);
			if(!m_Initialized){return;}

			TextMeasure measure = TextMeasure.GetMeasure(Font);

			// The old panel width is kept to decide whether the text must be wrapped again.
			int width = m_Panel.Width;
			m_ItemHeight            = measure.FontHeight;
			m_VScrollBar.Height   = this.Height;
			// The scroll bar fills the right edge at full height and the panel takes the rest; a
			// width of 240 with a 13 pixel bar leaves a 227 pixel panel.
			m_VScrollBar.Location = new Point(this.Width - m_VScrollBar.Width,  0);
			m_Panel.Width         = this.Width  - m_VScrollBar.Width;
			m_Panel.Height        = this.Height;

			if(width != m_Panel.Width){
				// Rewrapping happens only when the panel width changed; a height change only
				// resizes the inner control.
				m_Dat.Update(this.Font, Width - m_VScrollBar.Width);
			}
			m_Internal.Size       = m_Panel.Size;
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			// Focus and mouse presses are handed to the inner control, whose key events are then
			// raised again here.
			m_Internal.Focus();
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			m_Internal.Focus();
			base.OnMouseDown(e);
		}	

	}


	/// <summary>
	/// A plain settings record holding an index, mandatory and visible flags, a name, a property
	/// string and a width.
	/// </summary>
	public class DisplayColumnInfo: ICloneable {
		#region fields
		private int _Index;
		private bool _Mandatory;
		private bool _Visible;
		private string _Name;
		private string _Property;
		private int _Width;
		#endregion
		
		#region constructors
		public DisplayColumnInfo() {}
		
		/// <summary>
		/// This overload starts Width at 0.
		/// </summary>
		public DisplayColumnInfo(int index, bool mandatory, bool visible, string name, string property):this(){
			_Index = index;
			_Mandatory = mandatory;
			_Visible = visible;
			_Name = name;
			_Property = property;
			_Width = 0;
		}
		
		public DisplayColumnInfo(int index, bool mandatory, bool visible, string name, string property, int width):this(){
			_Index = index;
			_Mandatory = mandatory;
			_Visible = visible;
			_Name = name;
			_Property = property;
			_Width = width;
		}
		#endregion
		
		#region properties
		public int Index{
			get{ return _Index; }
			set{ _Index = value; }
		}
		public bool Mandatory{
			get{ return _Mandatory; }
			set{ _Mandatory = value; }
		}
		public bool Visible{
			get{ return _Visible; }
			set{ _Visible = value; }
		}
		public string Name{
			get{ return _Name; }
			set{ _Name = value; }
		}
		public string Property{
			get{ return _Property; }
			set{ _Property = value; }
		}
		public int Width{
			get{ return _Width; }
			set{ _Width = value; }
		}
		#endregion
		
		#region methods
		public object Clone() {
			// A shallow copy is enough here: every field is an int, a bool or a string, so the
			// copy shares nothing that can change.
			return this.MemberwiseClone();
		}
		internal static DisplayColumnInfo ReadXml(System.Xml.XmlReader reader) {
			DisplayColumnInfo Instance = new DisplayColumnInfo();
			// The reader must already sit on the first child of the column element. Each
			// ReadElementContentAs call moves past one child and unknown nodes are skipped. The
			// loop stops on the parent's end tag without consuming it, and any child that is
			// absent leaves its field at the default value.
			while (reader.NodeType != System.Xml.XmlNodeType.EndElement && !reader.EOF){
				switch (reader.Name) {
					case "Index"	: Instance.Index		= reader.ReadElementContentAsInt(); break;
					case "Mandatory": Instance.Mandatory	= reader.ReadElementContentAsBoolean(); break;
					case "Visible"	: Instance.Visible		= reader.ReadElementContentAsBoolean(); break;
					case "Name"		: Instance.Name			= reader.ReadElementContentAsString(); break;
					case "Property"	: Instance.Property		= reader.ReadElementContentAsString(); break;
					case "Width"	: Instance.Width		= reader.ReadElementContentAsInt(); break;
					default:
					reader.Skip(); break;
				}
			}
			return Instance;
		}
		#endregion
	}


}
