/*
 * Keeps key=value settings from a text file in a sorted table in memory. Load reads the file into
 * the table, the getters and setters work on the table alone, and Save writes the whole table
 * back. Reading a missing key stores its default, so the next Save writes that default out.
 */
using System;
using System.Collections;
using System.Text;

namespace Lorvotor.Common
{
	public class IniFile
	{
		string m_Filename;
		public string Filename{get{return m_Filename;}set{m_Filename = value;}}

		private SortedList m_Table;
		public IniFile(){}
		public IniFile(string filename)
		{
			Load(filename);
		}
		public void Load(string filename)
		{
			m_Filename = filename;
			// An unreadable or missing file leaves an empty table instead of an exception, so
			// every getter then returns and stores its default.
			try
			{
				m_Table = ReadIniFile(filename);
			}
			catch
			{
				m_Table = new SortedList();
			}
		}
		public void Save()
		{
			WriteIniFile(m_Filename, m_Table);
		}

		public string GetString(string key, string def)
		{
			if (m_Table == null || !m_Table.ContainsKey(key))
			{
				SetString(key, def);
				return def;
			}
			return (string)m_Table[key];
		}

		public void SetString(string key, string data)
		{
			if (m_Table == null)
			{
				m_Table = new SortedList();
			}
			if (m_Table.ContainsKey(key))
			{
				m_Table[key] = data;
			}
			else
			{
				m_Table.Add(key, data);
			}
		}	

		public int GetInt(string key, int def)
		{
			if ( m_Table == null
			   || !m_Table.ContainsKey(key))
			{
				SetInt(key, def);
				return def;
			}
			try
			{
				// Text that int.Parse rejects, such as "12a", is overwritten with the default as
				// well.
				return int.Parse((string)m_Table[key]);
			}
			catch
			{
				SetInt(key, def);
				return def;
			}
		}

		public void SetInt(string key, int data)
		{
			SetString(key, data.ToString());
		}	

		static public SortedList ReadIniFile(string fileName)
		{
			SortedList table = new SortedList();

			byte[] bytes = Util.ReadFile(fileName);
			string buf = System.Text.Encoding.GetEncoding(932).GetString(bytes, 0, bytes.Length);
			// Only the key is trimmed. The value keeps all text after the first '=', so "a=b=c"
			// gives key "a" and value "b=c", and a CRLF line end leaves a trailing carriage return
			// in the value.
			string[] lines = buf.Split('\n');
 
			foreach( string line in lines )
			{
				if (!line.StartsWith("#") &&  !line.StartsWith("//") )
				{
					int pos = line.IndexOf("=");
					if (pos >= 0)
					{
						string k = line.Substring(0, pos);
						string v = line.Substring(pos + 1);
						k = k.Trim(' ', '　', '\t');
						// Of a key given twice, the first line wins.
						if (!table.ContainsKey(k))
						{
							table.Add(k, v);
						}
					}
				}
			}
			return table;
		}
		static public void WriteIniFile(string fileName, SortedList table)
		{
			StringBuilder sb = new StringBuilder();
			// Lines are written in sorted key order, and comment lines read earlier are not
			// written back.
			foreach(string k in table.Keys)
			{

				sb.Append(string.Format("{0}={1}\n", k, table[k]));
			}
			Util.WriteTextFile(fileName, System.Text.Encoding.GetEncoding(932), sb.ToString());
		}

	}
}
