/*
 * Ordinal string helpers for thread text and HTML: windowed character and substring search,
 * splitting, cutting text between keywords, HTML entity decoding and tag stripping, parsing anchor
 * number lists such as "3,5-7", and finding the link or URL around a position. Most searches go
 * through IndexOf(s, c, start, count) and CompareSubString, which compare chars exactly and report
 * a miss as -1. Decoding flows from DecodeHtml to DecodeHtmlWord(s, start) to DecodeHtmlWord(s),
 * where a static table built in the static constructor is checked before HttpUtility. The other
 * static state is a character table that CreateCompareCharTable builds on first call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Web;
			
namespace Lorvotor.Common
{
	public static class StrUtil
	{
        private static Dictionary<string, string> s_HtmlDecodeTable = null;
        //----
        static StrUtil()
        {
            // These five entities decode here; every other one is left to HttpUtility.HtmlDecode.
            s_HtmlDecodeTable = new Dictionary<string, string>();
            // &nbsp; becomes a plain space here, whereas HttpUtility.HtmlDecode would give the
            // no-break char U+00A0.
            s_HtmlDecodeTable.Add("&nbsp;", " ");
            s_HtmlDecodeTable.Add("&quot;", "\"");
            s_HtmlDecodeTable.Add("&amp;", "&");
            s_HtmlDecodeTable.Add("&lt;", "<");
            s_HtmlDecodeTable.Add("&gt;", ">");
        }
        //----
        public static bool IsAscii(string s)
        {
            // An empty string gives true; any char code of 128 or more gives false.
            foreach (char c in s)
            {
                if (c >= 128) return false;
            }
            return true;
        }

        //----
        public static bool IsLetterOrDigit(string s)
        {
            // char.IsLetterOrDigit accepts any Unicode letter or digit, so kana and full-width
            // digits pass; an empty string gives true.
            foreach (char c in s)
            {
                if (!char.IsLetterOrDigit(c)) return false;
            }
            return true;
        }

        //----
        internal static bool IsDigit(string s)
        {
            // char.IsDigit accepts any Unicode decimal digit, full-width ones included; an empty
            // string gives true.
            foreach (char c in s)
            {
                if (!char.IsDigit(c)) return false;
            }
            return true;
        }
		
		public static bool ContainsChars(string s,string chars)
		{
			// True when any char of chars occurs anywhere in s; an empty chars gives false.
			foreach(char c in chars)
			{
				if(IndexOf(s,c,0,s.Length)>=0)
					return true;
			}
			return false;
		}

        //----
        public static string DecodeHtmlWord(string s, int start)
        {
            // Returns null unless s[start] begins an entity of at most 10 chars, '&' through ';',
            // that is ASCII with no whitespace. A missing ';' gives end -1 and so count <= 0. A
            // well-formed but unknown entity yields itself rather than null.
            if (s[start] != '&') return null;

            // Example: for "&amp;x" at 0, end is 4 and count 5, so word is "&amp;" and decodes to
            // "&".
            int end = IndexOf(s, ';', start, s.Length - start);
            int count = end - start + 1;
            if (count <= 0 || count > 10) return null;

            string word = s.Substring(start, end - start + 1);
            if (!IsAscii(word) || ContainsChars(word, "\r\n\t ")) return null;
            return DecodeHtmlWord(word);
        }

        //----
        public static string DecodeHtmlWord(string s)
        {
            // Other entities, numeric ones too, decode as HTML does; an unknown one stays as it is.
            if (s_HtmlDecodeTable.ContainsKey(s))
                return s_HtmlDecodeTable[s];
            return HttpUtility.HtmlDecode(s);
        }

        //----
        public static string DecodeHtml(string line)
        {
            // Each entity, as DecodeHtmlWord(s, start) finds it, is replaced; any other '&' is
            // plain text. A '&' with no later ';' is copied through with the rest of the line.
            // Without any '&', the input string itself is returned.
            StringBuilder sb = new StringBuilder();
            int last_end = 0;
            int start = IndexOf(line, '&', 0, line.Length);
            if (start < 0) return line;
            do
            {
                if (start > last_end)
                    sb.Append(line, last_end, start - last_end);
                int end = IndexOf(line, ';', start, line.Length - start);
                if (end < 0)
                {
                    sb.Append(line, start, line.Length - start);
                    return sb.ToString();
                }
                string word = DecodeHtmlWord(line, start);
                // An unrecognised '&' is emitted alone and scanning resumes right after it.
                // Example: in "a & b;" the ';' is at 5, but "& b;" holds a space, so "&" is
                // output, " b;" is copied, and the line comes out unchanged.
                if (word == null) { word = "&"; end = start; }
                sb.Append(word);
                last_end = end + 1;
                start = IndexOf(line, '&', last_end, line.Length - last_end);
            } while (start >= 0);
            sb.Append(line.Substring(last_end));
            return sb.ToString();
        }

        //----
        public static int CountWord(string s, string keyword)
        {
            // Counts non-overlapping matches, resuming after each hit: "aaaa" with "aa" gives 2.
            // keyword must be non-empty, since IndexOf reads word[0].
            int pos = 0;
            int count = 0;
            while (true)
            {
                int index = IndexOf(s, keyword, pos);
                if (index < 0) break;
                count++;
                pos = index + keyword.Length;
            }
            return count;
        }

        //----
        public static string Substring(string s, int start, int count)
        {
            // Clamps instead of throwing: null or a start at or past the end gives "", and count
            // is cut to what remains, so ("abc", 1, 10) gives "bc".
            if (s == null || s.Length <= start) return string.Empty;
            if (s.Length < start + count) count = s.Length - start;
            return s.Substring(start, count);
        }

        //----
        public static string Substring(string s, int start)
        {
            if (s == null || s.Length <= start) return string.Empty;
            return Substring(s, start, s.Length - start);
        }

        //----
        public static SizeF MeasureString(string s, Font f)
        {
            // A temporary Control supplies a Graphics to measure with; both are disposed before
            // the size is returned.
            Control a = new Control();
            Graphics g = a.CreateGraphics();
            SizeF r = g.MeasureString(s, f);
            g.Dispose();
            a.Dispose();
            return r;
        }

        //----
        public static int IndexOf(string s, char c, int start, int count)
        {
            // The window is clipped to the string's end, so a count past the end is allowed and a
            // start at or beyond Length returns -1.
            int end = start + count;
            end = Math.Min(end, s.Length);
            for (int i = start; i < end; ++i)
            {
                if (s[i] == c) return i;
            }
            return -1;
        }

        //----
        public static int IndexOf(string s, string word)
        {
            return IndexOf(s, word, 0);
        }

        //----
        public static int IndexOf(string s, string word, int start)
        {
            int index = start;
            // Finds each occurrence of the first char, then checks the whole word there, so word
            // must be non-empty. CompareSubString fails when the word would overrun s, so no match
            // runs past the end.
            char lead = word[0];
            while (true)
            {
                index = IndexOf(s, lead, index, s.Length - index);
                if (index < 0) return -1;
                if (CompareSubString(s, index, word)) return index;
                index++;
            }
        }

        //----
        public static int LastIndexOf(string s, string word, int start, int count)
        {
            // Searches backward from start over count positions, down to start - count + 1.
            // Example: start 10 and count 4 check the lead char at 10, 9, 8 and 7, and a hit
            // counts only if the whole word matches there.
            int pos = start;
            int min_pos = start - count;
            char lead = word[0];
            while (true)
            {
                if (pos <= min_pos) return -1;
                pos = s.LastIndexOf(lead, pos, pos - min_pos);
                if (pos < 0) return -1;
                if (CompareSubString(s, pos, word)) return pos;
                pos--;
            }
        }

        //----
        public static List<string> Split(string s, string separator)
        {
            // Splits on every exact occurrence of separator and keeps empty pieces: "a,,b" gives
            // ["a", "", "b"] and "a," gives ["a", ""]. A string without the separator comes back
            // as one element.
            List<string> l = new List<string>();
            int last_start = 0;
            int index = 0;
            while (true)
            {
                index = last_start;
                while (true)
                {
                    index = IndexOf(s, separator[0], index, s.Length - index);
                    if (index < 0)
                    {
                        l.Add(s.Substring(last_start));
                        return l;
                    }
                    if (CompareSubString(s, index, separator)) break;
                    index++;
                }
                if (index == last_start) l.Add("");
                else l.Add(s.Substring(last_start, index - last_start));
                last_start = index + separator.Length;
            }
        }

        //----
        public static List<string> Split(string s, params string[] separators)
        {
            // Each round cuts s at the earliest match of any separator and goes on with the
            // remainder. On a tie the separator listed first wins, because only a strictly smaller
            // index replaces the current one. Example: ("a;b,c", ";", ",") gives ["a", "b", "c"].
            List<string> list = new List<string>();
            int[] index_table = new int[separators.Length];
            string sep = "";
            while (true)
            {
                for (int i = 0; i < index_table.Length; ++i)
                    index_table[i] = -1;

                sep = "";
                for (int i = 0; i < separators.Length; ++i)
                {
                    if (index_table[i] < 0)
                        index_table[i] = s.IndexOf(separators[i]);
                }
                int min_index = int.MaxValue;
                for (int i = 0; i < index_table.Length; ++i)
                {
                    if (i >= 0 && index_table[i] >= 0)
                    {
                        if (min_index > index_table[i])
                        {
                            min_index = index_table[i];
                            sep = separators[i];
                        }
                    }
                }
                // With no separator left, the rest of s becomes the last piece, which may be
                // empty.
                if (min_index == int.MaxValue)
                {
                    list.Add(s);
                    break;
                }
                else
                {
                    if (min_index == 0)
                    {
                        list.Add("");
                        s = s.Substring(sep.Length);
                    }
                    else
                    {
                        list.Add(s.Substring(0, min_index));
                        s = s.Substring(min_index + sep.Length);
                    }
                }
            }
            return list;
        }

        //----
        public static string GetCenterWord(string s, string key1, string key2, bool withKeyword)
        {
            return GetCenterWord(s, key1, key2, withKeyword, 0);
        }

        //----
        public static string GetCenterWord(string s, string key1, string key2, bool withKeyword, int start)
        {
            // Takes the text between the first key1 at or after start and the next key2 after it,
            // and gives "" if either is missing. Example: ("x[ab]y", "[", "]", false) gives "ab",
            // and with withKeyword it gives "[ab]".
            int start1 = IndexOf(s, key1, start);
            if (start1 < 0) return "";
            start1 += key1.Length;

            int start2 = IndexOf(s, key2, start1);
            if (start2 < 0) return "";

            string right = Substring(s, start1, start2 - start1);
            if (withKeyword) return key1 + right + key2;
            return right;
        }

        //----
        public static string GetToKeyword(string s, int start, string keyword, ref int index)
        {
            // On success index moves just past keyword, so calls can be chained. Example:
            // ("k=v;r", 0, ";") returns "k=v" and sets index to 4. On a miss it returns null and
            // leaves index at -1.
            index = IndexOf(s, keyword, start);
            if (index < 0) return null;

            string left = s.Substring(start, index - start);
            index = index + keyword.Length;
            return left;
        }

        //----
        public static bool IndexOfAny(string s, int start, int count, string[] leads, ref int index, ref int hit_no)
        {
            // compare_text holds the first char of each lead in order, so one lookup per position
            // in s finds a candidate lead. Each lead must be non-empty.
            StringBuilder sb = new StringBuilder(leads.Length);
            foreach (string l in leads)
                sb.Append(l[0]);
            string compare_text = sb.ToString();

            int end = start + count;
            end = Math.Min(s.Length, end);

            for (int i = start; i < end; ++i)
            {
                char c = s[i];

                int pos = IndexOf(compare_text, c, 0, compare_text.Length);
                if (pos < 0) continue;

                // Leads are tried from the first one starting with this char onward, so when
                // several match at the same position the earliest listed wins. hit_no is its index
                // in leads and index is the position in s.
                for (int t = pos; t < leads.Length; ++t)
                {
                    if (c == leads[t][0] && CompareSubString(s, i, leads[t]))
                    {
                        hit_no = t;
                        index = i;
                        return true;
                    }
                }
            }
            return false;
        }

        //----
        static internal bool CompareSubString(string text, int start, string compare_word)
        {
            // Exact ordinal comparison; false when compare_word would reach past the end of text.
            if (text.Length < start + compare_word.Length) return false;

            for (int i = 0; i < compare_word.Length; ++i)
            {
                if (text[start + i] != compare_word[i]) return false;
            }
            return true;
        }

        //----
        static internal int CheckContinue(string line, int start, string compare_text)
        {
            // Returns the last index of the run of compare_text chars that begins at start, or -1
            // when line[start] is not one of them; a run that reaches the end gives Length - 1.
            for (int i = start; i < line.Length; ++i)
            {
                if (compare_text.IndexOf(line[i]) < 0)
                {
                    if (i == start) return -1;
                    return i - 1;
                }
            }
            return line.Length - 1;
        }

        //----
        static internal int SearchLinkEnd(string line, int start)
        {
            // Returns the inclusive index of the last URL char from start on. It stops before
            // whitespace or any char outside link_compare_text, so a bad first char gives start -
            // 1.
            for (int i = start; i < line.Length; ++i)
            {
                char a = line[i];
                if (char.IsWhiteSpace(a) || a == '\r' || a == '\n') return i - 1;
                if (IndexOf(link_compare_text, a, 0, link_compare_text.Length) < 0) return i - 1;
            }
            return line.Length - 1;
        }
        readonly static string link_compare_text = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789;/?:@&=+$,-_.!~*'()%#";

        //----
        static internal int SearchAnchorEnd(string line, int start)
        {
            // The result is the index of the closing '>' of "</a>", inclusive like SearchLinkEnd.
            int index = IndexOf(line, "</a>", start);
            if (index < 0) return -1;
            return index + 3;
        }

        //----
        public static List<int> ParseAnchor(string anchor, int max_res_no)
        {
            // Everything except digits, '-' and ',' is dropped first, then each comma piece is
            // read as a number or a range. Example: "2-4,3" gives [2, 3, 3, 4], because duplicates
            // stay and the list is sorted.
            anchor = Filter(anchor, "0123456789-,");
            List<int> list = new List<int>();
            string[] ss = anchor.Split(new Char[] { ',' });
            foreach (string s in ss)
            {
                try
                {
                    if (s.IndexOf('-') >= 0)
                    {
                        // A piece with more than one '-' is skipped. An empty side defaults to 1
                        // or max_res_no, so "-3" means 1 to 3 and "5-" means 5 to max_res_no. Both
                        // ends pass through Util.ClipNumber with 1 and 1000, and an end below the
                        // start is raised to the start, giving one number.
                        string[] nn = s.Split(new Char[] { '-' });
                        if (nn.Length != 2) continue;
                        nn[0] = nn[0].Trim();
                        nn[1] = nn[1].Trim();
                        int v0 = 1;
                        if (!string.IsNullOrEmpty(nn[0]))
                            v0 = Int32.Parse(nn[0]);

                        int v1 = max_res_no;
                        if (!string.IsNullOrEmpty(nn[1]))
                            v1 = Int32.Parse(nn[1]);
                        v0 = Util.ClipNumber(v0, 1, 1000);
                        v1 = Util.ClipNumber(v1, 1, 1000);
                        if (v1 < v0) v1 = v0;

                        for (int t = v0; t <= v1; ++t)
                        {
                            list.Add(t);
                        }
                    }
                    else
                    {
                        // A single number is kept only if it lies in 0..1000. A piece that fails
                        // to parse, such as an empty one, throws and is skipped by the catch
                        // below.
                        int v = Int32.Parse(s.Trim());
                        if (v >= 0 && v <= 1000) list.Add(v);
                    }
                }
                catch (Exception) { }
            }
            list.Sort();
            return list;
        }

        //----
        public static int SearchNoraAnchorEnd(string line, int start)
        {
            // An optional ">>", full-width "＞＞" or escaped "&gt;&gt;" at start is skipped. The end
            // is then the first index past the run of digits, '-' and ','. Unlike SearchLinkEnd
            // this end is exclusive: ">>12-15 x" at 0 gives 7.
            if (CompareSubString(line, start, ">>")) start += 2;
            else if (CompareSubString(line, start, "＞＞")) start += 2;
            else if (CompareSubString(line, start, "&gt;&gt;")) start += "&gt;&gt;".Length;

            for (int i = start; i < line.Length; ++i)
            {
                char c = line[i];
                if ("0123456789-,".IndexOf(c) < 0) return i;
            }
            return line.Length;
        }
        //----
        static internal bool IsLinkImage(string link)
        {
            // The extension check ignores case. A query string after the extension makes it false.
            link = link.ToLower();
            if (link.EndsWith(".jpg") || link.EndsWith(".jpeg") ||
                link.EndsWith(".png") || link.EndsWith(".gif") ||
                link.EndsWith(".bmp")) return true;
            return false;
        }
        //----
        public static string EncodeUrl(string txt, Encoding enc)
        {
            // The text is turned into bytes in enc first, so the percent-escapes follow that
            // encoding.
            return HttpUtility.UrlEncode(enc.GetBytes(txt));
        }
        //----
        static internal string Filter(string word, string filters)
        {
            // Keeps only the chars found in filters, in their original order.
            StringBuilder sb = new StringBuilder(word.Length);
            foreach (char c in word)
            {
                if (filters.IndexOf(c) >= 0) sb.Append(c);
            }
            return sb.ToString();
        }
        //----
        static internal Point GetCurAnchorOrUrl(string dat, int start)
        {
            // Returns the span around start as a Point whose X is the first index and Y the
            // length, or (0, 0) when there is none. last_cr limits the backward searches to the
            // current line.
            int last_cr = dat.LastIndexOf('\n', start, start);
            if (last_cr < 0) last_cr = 0;

            // アンカー
            int pos_a = IndexOf(dat, "<a", start);
            int posB_a = IndexOf(dat, "</a>", start);

            // start lies inside anchor text when the next "</a>" comes before the next "<a", or
            // when no "<a" follows. The span then runs from just after the last '>' before start
            // up to that "</a>".
            if (pos_a < 0)
            {
                if (posB_a > 0)
                {
                    pos_a = dat.LastIndexOf('>', start, start - last_cr);
                    if (pos_a > 0) return new Point(pos_a + 1, posB_a - (pos_a + 1));
                }
            }
            else if (posB_a >= 0 && posB_a < pos_a)
            {
                pos_a = dat.LastIndexOf('>', start, start - last_cr);
                if (pos_a > 0) return new Point(pos_a + 1, posB_a - (pos_a + 1));
            }

            // 単体URL
            pos_a = LastIndexOf(dat, "ttp://", start, start - last_cr);
            if (pos_a >= 0)
            {
                posB_a = SearchLinkEnd(dat, pos_a);
                if (posB_a >= 0 && posB_a >= start)
                {
                    if (pos_a == 0) return new Point(pos_a, posB_a - pos_a + 1);
                    if (dat[pos_a - 1] == 'h') pos_a--;
                    return new Point(pos_a, posB_a - pos_a + 1);
                }
            }
            return new Point(0, 0);
        }

        static char[] s_CompareCharTable = null;
        //----
        static void CreateCompareCharTable()
        {
            // Built once: every UTF-16 code maps to itself except the full-width digits '０' to
            // '９', which map to ASCII '0' to '9'.
            if (s_CompareCharTable != null) return;
            s_CompareCharTable=new char[65536];
            for (int i = 0; i < 65536; ++i)
            {
                char c = (char)i;
                if (i >= '０' && i <= '９') c = (char)('0' + (i - '０'));

                s_CompareCharTable[i] = c;
            }
        }

        //----
        static internal string ToCompareText(string keyword)
        {
            return keyword;
        }
		//----

		public static string TrimTagAndDecodeHtml(string s)
		{
			// Drops everything from '<' through the next '>', and also any '>' outside a tag:
			// "a<b>c>d" gives "acd". An unclosed '<' drops the rest of the string.
			StringBuilder sb=new StringBuilder(s.Length);
			bool intag=false;
			foreach( char c in s )
			{
				if(c=='>')intag=false;
				else if(!intag)
				{
					if(c=='<')
					{
						intag=true;
					}
					else
						sb.Append(c);
				}
			}
			// Entities are decoded after tags are removed, so "&lt;b&gt;" survives as the text
			// "<b>" instead of being stripped as a tag.
			return DecodeHtml(sb.ToString());
		}
	}
}
