/*
 * One post of a thread: ParseRes turns one record of dat text into a header line, body lines and a
 * closing separator line, each line a list of typed words. Fields within the record are split on
 * "<>", body lines on "<br>", and links and reply anchors inside a body line become words of their
 * own. The BbsType of the owning Y2chDat picks the record layout, and post 1 also supplies the
 * thread title when none is stored. Clear and Copy reset or overwrite an instance in place,
 * keeping its line list object.
 */
using System;
using Lorvotor.Common;

namespace Lorvotor.Windows
{
	public class Y2chRes : FilledItemBase
	{
		private Y2chDat m_Dat;
		private int m_ResNo;
		private string m_Name = "";
		private string m_Mail = "";
		private string m_Id = "";
		private int m_StartLine;
		private bool m_Visible = true;
		private bool m_Abone = false;
		
		private Y2chLineList m_Lines;
		
		public Y2chRes()
		{
			m_Lines = new Y2chLineList(this);
		}
		
		public Y2chDat Dat
		{
			get{ return m_Dat; }
			set{ m_Dat = value; }
		}
		public int ResNo
		{
			get{ return m_ResNo; }
			set{ m_ResNo = value; }
		}
		public string Name
		{
			get{ return m_Name; }
			set{ m_Name = value; }
		}
		public string Mail
		{
			get{ return m_Mail; }
			set{ m_Mail = value; }
		}
		public string Id
		{
			get{ return m_Id; }
			set{ m_Id = value; }
		}
		public int StartLine
		{
			get{ return m_StartLine; }
			set{ m_StartLine = value; }
		}
		public int ShowLine
		{
			get{ 
				if(m_Lines == null || m_Lines.Count == 0) return 0;
				return m_Lines[0].ShowLine;
			}
		}
		/// <summary>
		/// Sums the TopIndexes entries of every line, so a line with several entries counts as
		/// several show lines.
		/// </summary>
		public int ShowLineCount
		{
			get{ 
				int count = 0;
				for(int i=0; i<m_Lines.Count; i++){
					count += m_Lines[i].TopIndexes.Count;
				}
				return count;
			}
		}
		public bool Visible
		{
			get{ return m_Visible; }
			set{ m_Visible = value; }
		}
		public bool Abone
		{
			get{ return m_Abone; }
			set{ m_Abone = value; }
		}
		public Y2chLineList Lines
		{
			get{ return m_Lines; }
		}
		
		/// <summary>
		/// Dat must be set first; a BbsType other than the two handled throws
		/// NotImplementedException.
		/// </summary>
		public bool ParseRes(string dat, int start, int count, int res_no)
		{
			if(m_Dat.BbsType == Y2chBbsType.Y2ch){
				return ParseRes2ch(dat, start, count, res_no);
			}else if(m_Dat.BbsType == Y2chBbsType.MachiBbs){
				return ParseResMachi(dat, start, count, res_no);
			}else{
				throw new NotImplementedException("そんなBBSねーよ！>>" + m_Dat.BbsType.ToString());
			}
		}
		/// <summary>
		/// Record layout is name&lt;&gt;mail&lt;&gt;date and ID&lt;&gt;body&lt;&gt;title, with the
		/// title field read only for post 1; the post number is not in the record and comes from
		/// res_no.
		/// </summary>
		private bool ParseRes2ch(string dat, int start, int count, int res_no)
		{
			Y2chLine header_line = m_Lines.AddHeaderLine();
			m_ResNo = res_no;
			header_line.Words.Add(Y2WordType.ResNo, res_no.ToString());
			int i = start;
			string s = "";
			s = StrUtil.GetToKeyword( dat, i, "<>", ref i);
			m_Name = StrUtil.TrimTagAndDecodeHtml(s);
			if(m_Name.Length > 0) header_line.Words.Add(Y2WordType.Name, " " + m_Name);
			s = StrUtil.GetToKeyword(dat, i, "<>", ref i);
			m_Mail = StrUtil.TrimTagAndDecodeHtml(s);
			if(m_Mail.Length > 0){
				header_line.Words.Add(Y2WordType.Mail, "[" + m_Mail + "] ");
			}else{
				header_line.Words.Add(Y2WordType.Text, " ");
			}
			s = StrUtil.GetToKeyword(dat, i, "<>", ref i);
			string date_id = StrUtil.TrimTagAndDecodeHtml(s);
			// " ID:" is four characters, so "xx ID:ab12" splits into the text word "xx ID:" and
			// the Id word "ab12".
			int id_index = StrUtil.IndexOf(date_id, " ID:" );
			if(id_index >= 0){
				header_line.Words.Add(Y2WordType.Text, date_id.Substring(0, id_index + 4));
				
				string id = date_id.Substring(id_index + 4);
				m_Id = id;
				header_line.Words.Add(Y2WordType.Id, id);
			}else{
				header_line.Words.Add(Y2WordType.Text, date_id);
			}

			// The body runs from the cursor to start + count, the end of this record.
			this.ParseResBody(dat, i, start + count - i);
			
			if(res_no == 1){
				// After the body, the title sits between the next "<>" and the newline; it is
				// stored and saved only when Info has no title yet.
				i = StrUtil.IndexOf(dat, "<>", i);
				if(i < 0) return true;
				i += 2;
				s = StrUtil.GetToKeyword(dat, i, "\n", ref i);
				s = s.Trim();
				if(!string.IsNullOrEmpty(s) && string.IsNullOrEmpty(Dat.Info.Title)){
					Dat.Info.Title = s;
					Dat.Info.Save();
				}
			}
			return true;
		}
		/// <summary>
		/// Like ParseRes2ch, except the record begins with the post number field and the mail is
		/// shown without brackets; a non-numeric number field returns false with only an empty
		/// header line added.
		/// </summary>
		private bool ParseResMachi(string dat, int start, int count, int res_no)
		{
			Y2chLine header_line = m_Lines.AddHeaderLine();
			int i = start;
			string s = "";
			string res_no_str = StrUtil.GetToKeyword( dat, i, "<>", ref i);
			if(!StrUtil.IsDigit(res_no_str)) return false;
			m_ResNo = int.Parse(res_no_str);
			header_line.Words.Add(Y2WordType.ResNo, res_no_str);
			s = StrUtil.GetToKeyword( dat, i, "<>", ref i);
			m_Name = StrUtil.TrimTagAndDecodeHtml(s);
			if(m_Name.Length > 0) header_line.Words.Add(Y2WordType.Name, " " + m_Name);
			s = StrUtil.GetToKeyword(dat, i, "<>", ref i);
			m_Mail = StrUtil.TrimTagAndDecodeHtml(s);
			if(m_Mail.Length > 0){
				header_line.Words.Add(Y2WordType.Mail, m_Mail + " ");
			}else{
				header_line.Words.Add(Y2WordType.Text, " ");
			}
			s = StrUtil.GetToKeyword(dat, i, "<>", ref i);
			string date_id = StrUtil.TrimTagAndDecodeHtml(s);
			int id_index = StrUtil.IndexOf(date_id, " ID:" );
			if(id_index >= 0){
				header_line.Words.Add(Y2WordType.Text, date_id.Substring(0, id_index + 4));
				
				string id = date_id.Substring(id_index + 4);
				m_Id = id;
				header_line.Words.Add(Y2WordType.Id, id);
			}else{
				header_line.Words.Add(Y2WordType.Text, date_id);
			}
			
			this.ParseResBody(dat, i, start + count - i);
			
			// Uses the res_no argument, not the number just parsed, to decide whether to read the
			// title.
			if(res_no == 1){
				i = StrUtil.IndexOf(dat, "<>", i);
				if(i < 0) return true;
				i += 2;
				s = StrUtil.GetToKeyword(dat, i, "\n", ref i);
				s = s.Trim();
				if(!string.IsNullOrEmpty(s) && string.IsNullOrEmpty(Dat.Info.Title)){
					Dat.Info.Title = s;
					Dat.Info.Save();
				}
			}
			return true;
		}
		/// <summary>
		/// Each "&lt;br&gt;" piece becomes one line; when no further "&lt;br&gt;" lies inside this
		/// record, the last piece is cut at "&lt;&gt;", which closes the body field, so
		/// "a&lt;br&gt;b&lt;&gt;" gives lines "a" and "b".
		/// </summary>
		private void ParseResBody(string dat, int start, int count)
		{
			int i = start;
			int n = 0;
			int end = start + count;
			
			string s = StrUtil.GetToKeyword(dat, i, "<br>", ref n);
			while(true){
				if(n < 0 || n >= end){
					s = StrUtil.GetToKeyword(dat, i, "<>", ref n);
					ParseOneLine(s);
					break;
				}
				ParseOneLine(s);
				i = n;
				s = StrUtil.GetToKeyword(dat, i, "<br>", ref n);
			}
			m_Lines.AddSeparatorLine();
		}

		private void ParseOneLine(string line)
		{
			Y2chLine lne = m_Lines.AddLine(false,false);
			int start = 0;
			int index = 0;
			
			// Order matters: each index in k is the case number in the switch below.
			string[] k = {
				"<a ",
				"http://",
				"ttp://",
				"&gt;&gt;",
				"＞＞"
			};
			int n = 0;
			string s = "";
			while(true){
				if(start >= line.Length) break;
				bool r = StrUtil.IndexOfAny( line, start, line.Length - start, k, ref index, ref n );
				if(!r){
					s = line.Substring(start);
					s = StrUtil.DecodeHtml(s);
					lne.Words.Add(Y2WordType.Text, s);
					break;
				}
				if(index > start){
					s = StrUtil.DecodeHtml(line.Substring(start, index - start));
					lne.Words.Add(Y2WordType.Text, s);
				}
				switch(n){
				case 0:
					// Case 0 is an HTML link: the word is the text between the first ">" and the
					// next "<" after the marker, and scanning resumes past "</a>".
					s = StrUtil.GetCenterWord(line, ">", "<", false,index);
					lne.Words.Add(Y2WordType.Anchor, StrUtil.DecodeHtml(s));
					start = StrUtil.IndexOf(line, "</a>", index) + 4;
					break;
				// Cases 1 and 2 are URLs with and without the leading "h": the link runs to
				// SearchLinkEnd inclusive and IsLinkImage makes it an Image or a Url word.
				case 1:
					start = StrUtil.SearchLinkEnd(line, index) + 1;
					s = line.Substring(index, start - index);
					if(StrUtil.IsLinkImage(s)){
						lne.Words.Add(Y2WordType.Image, s);
					}else{
						lne.Words.Add(Y2WordType.Url, s);
					}
					break;
				case 2:
					start = StrUtil.SearchLinkEnd(line, index) + 1;
					s = line.Substring(index, start - index);
					if(StrUtil.IsLinkImage(s)){
						lne.Words.Add(Y2WordType.Image, s);
					}else{
						lne.Words.Add(Y2WordType.Url, s);
					}
					break;
				// Cases 3 and 4 are reply anchors written as escaped "&gt;&gt;", decoded here, or
				// full-width "＞＞", kept as written.
				case 3:
					start = StrUtil.SearchNoraAnchorEnd(line, index);
					s = line.Substring(index, start - index);
					lne.Words.Add(Y2WordType.Anchor, StrUtil.DecodeHtml(s));
					break;
				case 4:
					start = StrUtil.SearchNoraAnchorEnd(line, index);
					s = line.Substring(index, start - index);
					lne.Words.Add(Y2WordType.Anchor, s);
					break;
				}
			}
		}

		
		/// <summary>
		/// Only the flags and lines are reset; number, name, mail and Id keep their old values.
		/// </summary>
		public override void Clear()
		{
			m_Visible = true;
			m_Abone = false;
			m_Lines.Clear();
		}
		/// <summary>
		/// src must be a Y2chRes or the cast throws; Dat and StartLine are not copied, and each
		/// line is re-added with the same header and separator kind before its contents are copied.
		/// </summary>
		public override void Copy(FilledItemBase src)
		{
			Y2chRes res = (Y2chRes)src;
			m_ResNo = res.m_ResNo;
			m_Name = res.m_Name;
			m_Mail = res.m_Mail;
			m_Id = res.m_Id;
			m_Visible = res.m_Visible;
			m_Abone = res.m_Abone;
			m_Lines.Clear();
			foreach(Y2chLine i in res.m_Lines){
				Y2chLine my = m_Lines.AddLine(i.IsHeader, i.IsSeparator);
				my.Copy(i);
			}
		}
	}
}
