/*
 * Caches per-character pixel widths for a font in a 65536-byte table indexed by UTF-16 code unit,
 * so string widths and line-fitting counts come mostly from lookups, with a GDI query only for
 * unseen characters. Initialize must run first to set the cache directory. GetMeasure then hands
 * out one shared instance per Font, loaded from a .tmc file or measured afresh, and Terminate
 * writes every instance back to disk and disposes it. Each instance opens a device context lazily
 * when a width is missing, and its public measuring methods release it before returning. A cache
 * file is a 128-byte header holding "name,size,style" in code page 932, followed by the table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Lorvotor.Windows;

namespace Lorvotor.Common
{
	public class TextMeasure : IDisposable
	{
		/// <summary>
		/// フォントキャッシュデータベース
		/// </summary>
		private static Dictionary<Font, TextMeasure> s_MeasureList = new Dictionary<Font, TextMeasure>();

		/// <summary>
		/// 文字幅を取得する
		/// </summary>
		[DllImport("coredll.dll", EntryPoint = "GetCharWidth32", CharSet = CharSet.Unicode)]
		private static extern bool GetCharWidth32(IntPtr hdc, char firstChar, char lastChar, int[] p);
		

		/// <summary>
		/// Null means Initialize has not run: GetMeasure throws, GetMeasures returns null and
		/// Terminate does nothing. Once set, it always ends with a backslash.
		/// </summary>
		private static string s_Path = null;

		/// <summary>
		/// 文字列測定クラスの初期化。このクラスを使用する前に必ず呼ぶこと
		/// </summary>
		/// <param name="path">キャッシュファイルが保存されているディレクトリ</param>
		public static void Initialize(string path)
		{
			s_Path = path;
			// For example "C:\cache" becomes "C:\cache\", so that appending a file name yields a
			// valid path.
			if (!path.EndsWith("\\"))
			{
				s_Path += "\\";
			}
		}

		/// <summary>
		/// フォントを取得してキャッシュを開く
		/// </summary>
		/// <param name="f">取得するフォントと一致するキャッシュが無かった場合は新規作成される</param>
		/// <returns>文字列測定クラス</returns>
		public static TextMeasure GetMeasure(Font f)
		{
			if (s_Path == null)
			{
				throw new Exception("GetMeasureを使用する前にInitializeを使用して初期化してください。");
			}
			// A cache that loads but does not match the font throws before it is kept.
			if (s_MeasureList.ContainsKey(f))
			{
				return s_MeasureList[f];
			}
			string filename = s_Path + GetFileName(f);
			TextMeasure m = null;
			// A file that exists but will not load, because of a wrong length or a bad header,
			// falls back to measuring the font; Terminate then overwrites that file.
			if (File.Exists(filename))
			{
				try
				{
					m = new TextMeasure(filename);
				}
				catch
				{
					m = new TextMeasure(f);
				}
			}
			else
			{
				m = new TextMeasure(f);
			}
			if (f.Name != m.Font.Name || f.Size != m.Font.Size || f.Style != m.Font.Style)
			{
				throw new Exception("フォントキャッシュが正しくない!");
			}
			s_MeasureList.Add(f, m);
			return m;
		}

		/// <summary>
		/// キャッシュを全て終了・保存する
		/// </summary>
		public static void Terminate()
		{
			if (s_Path == null) { return; }
			// Each instance is saved under the file name of its own font, so a fresh measure
			// replaces a bad file; s_Path stays set, so later GetMeasure calls build new
			// instances.
			foreach (TextMeasure m in s_MeasureList.Values)
			{
				string fn = GetFileName(m.Font);
				m.Save(s_Path + fn);
				m.Dispose();
			}
			s_MeasureList.Clear();
		}

		private static string GetFileName(Font font)
		{
			// The whole size is in the name, so 9 and 9.5 point fonts keep a file each.
			return font.Name + "_" + font.Size.ToString() + "_" + ((int)font.Style).ToString() + ".tmc";
		}

		/// <summary>
		/// Returns a live view of the dictionary, which reflects instances added later.
		/// </summary>
		public static Dictionary<Font, TextMeasure>.ValueCollection GetMeasures()
		{
			if (s_Path == null)
			{
				return null;
			}
			return s_MeasureList.Values;
		}

		/// <summary>
		/// This hidden control exists only to supply a Graphics, and through it an HDC, for GDI
		/// calls.
		/// </summary>
		private Control m_Ctl = new Control();
		/// <summary>
		/// Holds one width byte per char, where 0 means not measured yet.
		/// </summary>
		private byte[] m_SizeList = new byte[65536];
		private Font m_Font;
		/// <summary>
		/// Holds the mean of ascent and height from Init; for example, ascent 12 and height 15 give
		/// 13 through integer division.
		/// </summary>
		private byte m_FontHeight;
		private Graphics m_Graphics;

		/// <summary>
		/// Nonzero only between CreateDC and ReleaseDC; m_OldObject keeps the object displaced by
		/// the font so that it can be restored.
		/// </summary>
		private IntPtr m_hDc = IntPtr.Zero;
		private IntPtr m_OldObject = IntPtr.Zero;
		private IntPtr m_hFont;
		private Win32.TEXTMETRIC m_Metric;

		public Font Font
		{
			get { return m_Font; }
		}

		public byte FontHeight
		{
			get { return m_FontHeight; }
			set { m_FontHeight = value; }
		}

		public Win32.TEXTMETRIC Metric
		{
			get { return m_Metric; }
			set { m_Metric = value; }
		}

		/// <summary>
		/// Init runs first so the font handle exists, then whole ranges are measured in a single
		/// call each; every other char is measured on first use by GetCharWidth.
		/// </summary>
		public TextMeasure(Font f)
		{			
			m_Font = f;
			Init();
			CacheChars(' ', '~');		// ANK
			CacheChars('\x00A0', '\x00DF');	// ANKの外国語
			CacheChars('あ', 'ん');
			CacheChars('ａ', 'ｚ');
			CacheChars('Ａ', 'Ｚ');
			CacheChars('０', '９');
			CacheChars('　', '　');
		}

		public TextMeasure(string filename)
		{
			byte[] f = Util.ReadFile(filename);
			// The file must be exactly 128 header bytes plus the full table.
			if (f == null || f.Length != m_SizeList.Length + 128)
			{
				throw new ArgumentException("指定されたフォントキャッシュファイルが不正です。");
			}
			string fontInfo = Encoding.GetEncoding(932).GetString(f, 0, 128);
			m_Font = GetFontFromInfoText(fontInfo);
			if (m_Font == null)
			{
				throw new ArgumentException("指定されたフォントキャッシュファイルが不正です。");
			}
			Array.Copy(f, 128, m_SizeList, 0, m_SizeList.Length);
			// Init runs after the table is filled, so the font handle and metrics belong to the
			// font read from the header.
			Init();
		}

		public void Save(string filename)
		{
			// A new array is zero-filled, so the header is padded with zeros after the text.
			byte[] sj = new byte[m_SizeList.Length + 128];
			string fontInfo = GetFontInfoText(m_Font);
			byte[] filedata = Encoding.GetEncoding(932).GetBytes(fontInfo);
			Array.Copy(filedata, sj, filedata.Length);
			sj[filedata.Length] = 0;
			Array.Copy(m_SizeList, 0, sj, 128, m_SizeList.Length);
			Util.WriteFile(filename, sj, sj.Length);
		}

		/// <summary>
		/// Creates an HFONT owned by this instance and freed in Dispose, then opens a DC only long
		/// enough to read the text metrics.
		/// </summary>
		private void Init()
		{
			m_Ctl.Font = m_Font;
			m_hDc = IntPtr.Zero;
			m_hFont = m_Font.ToHfont();
			m_Graphics = null;
			
			CreateDC();
			Win32.TEXTMETRIC tm;
			Win32.GetTextMetrics(m_hDc, out tm);			
			ReleaseDC();
			m_FontHeight = (byte)((tm.tmAscent + tm.tmHeight) / 2);
			m_Metric = tm;
		}

		/// <summary>
		/// A string with several unseen chars reuses one DC opened by the first of them, and the
		/// single ReleaseDC at the end closes it.
		/// </summary>
		public int MeasureString(string s)
		{
			int width = 0;
			for (int i = 0; i < s.Length; i++)
			{
				width += GetCharWidth(s[i]);
			}
			ReleaseDC();
			return width;
		}

		public int MeasureString(string s, int start, int count)
		{
			int width = 0;
			// Covers indices start through start+count-1; an index past the string end throws.
			for (int i = start; i < start + count; i++)
			{
				width += GetCharWidth(s[i]);
			}
			ReleaseDC();
			return width;
		}

		public int CalcStringCount(string s, int start, int width)
		{
			int actual = 0;
			return CalcStringCount(s, start, width, ref actual);
		}

		/// <summary>
		/// Counts how many chars from start fit in width pixels, and sets actual to their total
		/// width. With widths 6, 6, 8 and width 15, the running sums 6 and 12 fit but 20 does not,
		/// so it returns 2 with actual 12. A char that lands exactly on width still fits, and when
		/// start is at or past the end it returns 0 with actual unchanged.
		/// </summary>
		public int CalcStringCount(string s, int start, int width, ref int actual)
		{
			int nowWidth = 0;
			int charW = 0;
			int count = 0;
			for (int i = start; i < s.Length; i++)
			{
				charW = GetCharWidth(s[i]);
				nowWidth += charW;
				if (nowWidth > width)
				{
					actual = nowWidth - charW;
					break;
				}
				count ++;
				actual = nowWidth;
			}
			ReleaseDC();
			return count;
		}

		/// <summary>
		/// Leaves any DC it opens still open. The measuring methods release it at their end; a
		/// direct caller leaves it open until the next such call.
		/// </summary>
		public int GetCharWidth(char c)
		{
			if (m_SizeList[c] > 0)
			{
				return m_SizeList[c];
			}
			CreateDC();
			int[] w = new int[1];
			GetCharWidth32(m_hDc, c, c, w);			
			// A zero width is stored as 0, which still reads as unmeasured, so that char is
			// queried again on every call.
			m_SizeList[c] = (byte)w[0];
			return w[0];
		}

		/// <summary>
		/// Measures the inclusive range first..last in one GDI call and fills only entries that are
		/// still 0.
		/// </summary>
		private void CacheChars(char first, char last)
		{
			CreateDC();
			int[] w = new int[last - first + 1];
			GetCharWidth32(m_hDc, first, last, w);
			for (char i = first; i <= last; i++)
			{
				int index = i - first;
				if (m_SizeList[i] == 0)
				{
					m_SizeList[i] = (byte)w[index];
				}
			}
			ReleaseDC();
		}

		private void CreateDC()
		{
			// Does nothing while a DC is already open, so repeated calls are cheap.
			if (m_hDc == IntPtr.Zero)
			{
				m_Graphics = m_Ctl.CreateGraphics();
				m_hDc = m_Graphics.GetHdc();
				m_OldObject = Win32.SelectObject(m_hDc, m_hFont);
			}
		}

		private void ReleaseDC()
		{
			if (m_hDc != IntPtr.Zero)
			{
				// The original object is restored before the HDC goes back, and only then is the
				// Graphics disposed.
				Win32.SelectObject(m_hDc, m_OldObject);
				m_Graphics.ReleaseHdc(m_hDc);
				m_hDc = IntPtr.Zero;
				m_OldObject = IntPtr.Zero;
			}
			if (m_Graphics != null)
			{
				m_Graphics.Dispose();
				m_Graphics = null;
			}
		}

		/// <summary>
		/// For example, a bold 9-point font named Name gives "Name,9,1".
		/// </summary>
		private static string GetFontInfoText(Font f)
		{
			StringBuilder sb = new StringBuilder(16);
			sb.Append(f.Name);
			sb.Append("," + f.Size.ToString());
			sb.Append("," + ((int)f.Style).ToString());
			return sb.ToString();
		}

		/// <summary>
		/// Returns null when the text does not split into exactly three parts or fails to parse;
		/// the file constructor treats null as a bad file.
		/// </summary>
		private static Font GetFontFromInfoText(string text)
		{
			List<string> l = StrUtil.Split(text, ",");
			if (l == null || l.Count != 3)
			{
				return null;
			}
			try
			{
				string name = l[0];
				float size = float.Parse(l[1]);
				FontStyle style = (FontStyle)int.Parse(l[2]);
				return new Font(name, size, style);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The font handle and the helper control are freed; the Font is left to the caller.
		/// </summary>
		public void Dispose()
		{
			// Zeroing the handle makes a second Dispose skip DeleteObject.
			if (m_hFont != IntPtr.Zero)
			{
				Win32.DeleteObject(m_hFont);
				m_hFont = IntPtr.Zero;
			}
			m_Ctl.Dispose();
		}
	}

}
