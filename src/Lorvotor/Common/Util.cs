/*
 * Stateless static helpers, each standing alone. They cover whole-file and text I/O, where writers
 * create missing directories; XML serialization; recursive directory copying; reflection that
 * reads or writes fields and properties by name, including non-public and static ones; type and
 * enum queries; and small Windows Forms, time and integer-range helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using System.Reflection;

namespace Lorvotor.Common
{
	/// <summary>
	/// 汎用的なユーティリティ関数群
	/// </summary>
	/// <remarks>
	/// フレームワークにもユーティリティは存在しますが、アプリケーションの一部として利用できる、
	/// 軽量で小規模のものをここに置く
	/// </remarks>
	public static class Util
	{
		/// <summary>
		/// These are the main-row digit keys D0 to D9, not the NumPad keys.
		/// </summary>
		public const Keys Tenkey0 = Keys.D0;
		public const Keys Tenkey1 = Keys.D1;
		public const Keys Tenkey2 = Keys.D2;
		public const Keys Tenkey3 = Keys.D3;
		public const Keys Tenkey4 = Keys.D4;
		public const Keys Tenkey5 = Keys.D5;
		public const Keys Tenkey6 = Keys.D6;
		public const Keys Tenkey7 = Keys.D7;
		public const Keys Tenkey8 = Keys.D8;
		public const Keys Tenkey9 = Keys.D9;
			

		/// <summary>
		/// 指定されたパスのファイルを読み込む
		/// </summary>
		public static byte[] ReadFile(string path)
		{
			// The whole file is read in a single Read call; any exception or a short read gives
			// null instead of throwing.
			byte[] data = null;
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					data = new byte[fs.Length];
					int read = fs.Read(data, 0, (int)fs.Length);
					if (read != fs.Length)
					{
						return null;
					}
					fs.Close();
				}
			}
			catch
			{
				return null;
			}
			return data;
		}

		/// <summary>
		/// The buffer is at least size bytes and grows to the file length if that is larger; yet
		/// receives the count actually read. For example, size 4096 and a 100-byte file give a
		/// 4096-byte buffer with yet 100. On failure yet is left unchanged.
		/// </summary>
		public static byte[] ReadFile(string path, int size, ref int yet)
		{
			byte[] data = null;
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					if (fs.Length > size)
					{
						data = new byte[fs.Length];
					}
					else
					{
						data = new byte[size];
					}
					int read = fs.Read(data, 0, (int)fs.Length);
					if (read != fs.Length)
					{
						return null;
					}
					fs.Close();
					yet = read;
				}
			}
			catch
			{
				return null;
			}
			return data;
		}

		public static string ReadTextFile(string path, Encoding enc)
		{
			string buff = null;
			// Unlike ReadFile, exceptions such as a missing file reach the caller.
			using (StreamReader sr = new StreamReader(path, enc))
			{
				buff = sr.ReadToEnd();
				sr.Close();
			}
			return buff;
		}

		public static void WriteFile(string filename, byte[] data, int length)
		{
			// A bare file name gives an empty directory: the current one, which is not made.
			string dir = Path.GetDirectoryName(filename);
			if( dir != "" && !Directory.Exists(dir) )
			{
				Directory.CreateDirectory(dir);
			}
			// FileMode.Create truncates any existing file, and only the first length bytes of data
			// are written.
			using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				fs.Write(data, 0, length);
				fs.Close();
			}
		}

		public static void WriteTextFile(string filename, Encoding enc, string text)
		{
			string dir = Path.GetDirectoryName(filename);
			if( dir != "" && !Directory.Exists(dir) )
			{
				Directory.CreateDirectory(dir);
			}
			// The false argument overwrites rather than appends.
			StreamWriter sw = new StreamWriter(filename, false, enc);
			sw.Write(text);
			sw.Close();
		}

		/// <summary>
		/// オブジェクトをシリアライズしてXMLで保存する
		/// </summary>
		public static void SerializeObject<T>(string filename, object o)
		{
			string dir = Path.GetDirectoryName(filename);
			if( dir != "" && !Directory.Exists(dir) )
			{
				Directory.CreateDirectory(dir);
			}			
			// Color is passed as an extra type known to the serializer; o is written as type T.
			XmlSerializer s = new XmlSerializer(typeof(T), new Type[]{ typeof(Color) } );
			FileStream fs = new FileStream(filename, FileMode.Create);
			s.Serialize(fs, o);
			fs.Close();
		}

		/// <summary>
		/// オブジェクトをXMLファイルからデシリアライズする
		/// </summary>
		public static T DeserializeObject<T>(string filename)
		{
			// Errors are not caught, so a missing or malformed file throws to the caller, with the
			// file closed.
			XmlSerializer s = new XmlSerializer(typeof(T));
			using (FileStream fs = new FileStream(filename, FileMode.Open))
			{
				object o = s.Deserialize(fs);
				fs.Close();
				return (T)o;
			}
		}		

		/// <summary>
		/// 指定したディレクトリを完全にコピーするメソッド。
		/// </summary>
		/// <param name="src">コピーもとのディレクトリ</param>
		/// <param name="dst">コピー先のディレクトリ</param>
		public static void CopyDirectory(string src, string dst)
		{
			// The trailing backslash is required because file and folder names are appended
			// directly and the Substring below depends on it.
			if (!src.EndsWith("\\"))
			{
				src += "\\";
			}
			if (!dst.EndsWith("\\"))
			{
				dst += "\\";
			}
			// A missing source returns quietly with nothing copied.
			if( !Directory.Exists(src) )
			{
				return;
			}
			if (!Directory.Exists(dst))
			{
				Directory.CreateDirectory(dst);
			}

			//ファイルのコピー
			string[] files = Directory.GetFiles(src);
			foreach (string file in files)
			{
				//ファイル名の取得
				// Existing files at the destination are overwritten.
				string dstFile = dst + Path.GetFileName(file);
				//ファイルのコピー
				File.Copy(file, dstFile, true);
			}

			//ディレクトリのコピー（再帰を使用）
			string[] dirs = Directory.GetDirectories(src);
			foreach (string dir in dirs)
			{
				// Because src ends with a backslash, the substring is just the child folder name,
				// for example "C:\a\" and "C:\a\b" give "b".
				//フルパスから末尾のディレクトリ名を取得
				string dstDir = dst + dir.Substring(src.Length);
				//ディレクトリのコピー（再帰を使用）
				CopyDirectory(dir, dstDir);
			}
		}
		/// <summary>
		/// 記録したオブジェクトのフィールドを読み出す。
		/// 取得できない場合、nullを返す。
		/// </summary>		
		public static object GetObjectField(object obj, string name)
		{
			//Typeの取得
			Type type = obj.GetType();            
			//Fieldは、クラス(ビットマスク)で取得できます。
			FieldInfo info = type.GetField(name, 
				BindingFlags.Instance 
				| BindingFlags.Static 
				| BindingFlags.Public 
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);

			// Null is returned both for a missing field and for a field whose value is null.
			if (info == null)
			{
				return null;
			}
			return info.GetValue(obj);
		}

		/// <summary>
		/// フィールドをコピーします。
		/// inheritがtrueの場合は基底クラスのメンバも含めます。
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="dst">コピー先</param>
		public static void CopyObjectFields(object src, object dst, bool inherit)
		{
			BindingFlags flags 
				= BindingFlags.Instance
				| BindingFlags.Public
				| BindingFlags.NonPublic;
			// DeclaredOnly limits the copy to fields declared on the runtime type itself. Even
			// without it, reflection does not return private fields declared in base classes.
			if (!inherit)
			{
				flags = flags | BindingFlags.DeclaredOnly;
			}
			//Typeの取得
			FieldInfo[] infos = src.GetType().GetFields(flags);
			foreach (FieldInfo info in infos)
			{
				// Fields are matched by name, and names that do not exist on dst are skipped; if a
				// matching field's type cannot hold the value, SetValue throws.
				FieldInfo dstinfo = dst.GetType().GetField(info.Name, flags);
				if (dstinfo == null)
				{
					continue;
				}
				if (dstinfo.MemberType != info.MemberType)
				{					
					continue;
				}
				object srcdata = info.GetValue(src);
				dstinfo.SetValue(dst, srcdata);
			}		
		}

		/// <summary>
		/// 記録したオブジェクトのプロパティを読み出す。
		/// </summary>	
		/// <remark>
		/// 取得できない場合、nullを返す。
		/// </remark>
		public static object GetObjectProperty(object obj, string name)
		{
			//Typeの取得
			Type type = obj.GetType();
			//プロパティは、クラスに対してプロパティを検索し、CLILに登録 
			//されたプロパティの情報を取得する。
			PropertyInfo info = type.GetProperty(name, 
				BindingFlags.Instance 
				| BindingFlags.Static 
				| BindingFlags.Public 
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);

			// Null is returned both for a missing property and for a null value.
			if (info == null)
			{
				return null;
			}
			return info.GetValue(obj, null);
		}

		public static bool HasProperty(object o, string p)
		{
			//Typeの取得
			Type type = o.GetType();
			//プロパティは、クラスに対してプロパティを検索し、CLILに登録 
			//されたプロパティの情報を取得する。
			PropertyInfo info = type.GetProperty(p,
				BindingFlags.Instance
				| BindingFlags.Static
				| BindingFlags.Public
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);
			if (info == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// オブジェクトのプロパティの型を調べる
		/// </summary>
		/// <param name="name">プロパティの名称</param>
		public static Type GetObjectPropertyType(object obj, string name)
		{
			//Typeの取得
			Type type = obj.GetType();

			PropertyInfo info = type.GetProperty(name,
				BindingFlags.Instance
				| BindingFlags.Static
				| BindingFlags.Public
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);

			// Unlike the other lookups here, a missing property throws instead of returning null.
			if (info == null)
			{
				throw new Exception(
					String.Format("【{0}】に【{1}】という名前のプロパティは存在しません"
					,obj.GetType().Name,name));		
			}
			return info.PropertyType;
		}

		public static void SetObjectField(object obj, string name, object data)
		{
			//Typeの取得
			Type type = obj.GetType();
			//Fieldは、クラス(ビットマスク)で取得できます。
			FieldInfo info = type.GetField(name, BindingFlags.Public
				| BindingFlags.Instance
				| BindingFlags.Static
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);

			if (info == null)
			{
				return;
			}
			info.SetValue(obj, data);
		}

		public static void SetObjectProperty(object obj, string name, object data)
		{
			//Typeの取得
			Type type = obj.GetType();
			
			//プロパティは、クラスに対してプロパティを検索し、CLILに登録 
			//されたプロパティの情報を取得する。
			PropertyInfo info = type.GetProperty(name,
				BindingFlags.Instance
				| BindingFlags.Static
				| BindingFlags.Public
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);
			if (info == null)
			{
				return;
			}
			object val = data;
			// Conversion happens only when the runtime type differs exactly; for example, the
			// string "12" becomes the int 12 for an int property, and null is assigned as is.
			if( data != null && data.GetType() != info.PropertyType)
			{				
				val = Convert.ChangeType(data,info.PropertyType);
			}
			info.SetValue(obj, val, null);
		}

		public static void SetObjectPropertyConvert(object obj, string name, object data)
		{			
			//Typeの取得
			Type type = obj.GetType();
			
			//プロパティは、クラスに対してプロパティを検索し、CLILに登録 
			//されたプロパティの情報を取得する。
			PropertyInfo info = type.GetProperty(name,
				BindingFlags.Instance
				| BindingFlags.Static
				| BindingFlags.Public
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy);
			if (info == null)
			{
				return;
			}
			// Always converts; null data into a value-type property makes Convert.ChangeType
			// throw.
			object val = Convert.ChangeType(data, info.PropertyType);				
			info.SetValue(obj, val, null);		
		}		

		public static Type GetTypeFromName(string class_name)
		{
			return null;
		}

		public static bool IsInheritOrImplement(object o, Type t)
		{
			if (o == null) { return false; }
			// Exact type, then base classes, then the interface list; for example, a List<int>
			// tested against IList gives true.
			if (o.GetType() == t) { return true; }
			if (o.GetType().IsSubclassOf(t)) { return true; }
			Type[] interfaces = o.GetType().GetInterfaces();
			if (Array.IndexOf(interfaces, t) < 0) { return false; }
			return true;
		}

		public static bool IsInheritOrImplement(Type src, Type t)
		{
			if (src == null) { return false; }
			if (src == t) { return true; }
			if (src.IsSubclassOf(t)) { return true; }
			Type[] interfaces = src.GetInterfaces();
			if (Array.IndexOf(interfaces, t) < 0) { return false; }
			return true;
		}

		public static object CreateInstance(Type t)
		{
			// Requires a public parameterless constructor; without one GetConstructor returns null
			// and Invoke throws.
			ConstructorInfo info = t.GetConstructor(new Type[0]);
			return info.Invoke(null);
		}

		public static Type GetElementType(Type t)
		{
			// Types that are not arrays come back unchanged; int[][] gives int[] and then, through
			// recursion, int.
			Type et = t.GetElementType();
			if( et == null )
			{
				return t;
			}
			if (et.IsArray)
			{
				return GetElementType(et);
			}
			return et;	
		}

		/// <summary>
		/// オブジェクトのプロパティを取り出して文字列に変換する
		/// プロパティが深い階層にある場合はドット(.)でつなげる。
		/// </summary>
		public static string Eval(object src, string property)
		{
			// For example, "Owner.Name" reads Owner and then Name on its value. A missing or null
			// step before the last throws, while a null final value gives an empty string.
			string[] names = property.Split(new char[] { '.' });
			object _src = src;
			for (int i = 0; i < names.Length; i++)
			{
				object o = GetObjectProperty(_src, names[i]);
				if (i < names.Length - 1 && o == null)
				{
					throw new Exception(_src.GetType() + "にはプロパティ" + names[i] + "がありません。");
				}
				_src = o;
			}			
			return Convert.ToString(_src);
		}

		public static List<T> Enumerate<T>()
		{
			Type type = typeof(T);
			if (!type.IsEnum)
			{
				return null;
			}
			// The public fields of an enum are its static members plus the instance value__ field
			// of the underlying type, so the type filter keeps only the members.
			FieldInfo[] infos = type.GetFields();
			List<T> list = new List<T>();
			foreach (FieldInfo info in infos)
			{
				if (info.FieldType.Equals(type))
				{
					list.Add( (T)info.GetValue(null) );
				}
			}
			return list;
		}

		public static string GetDescriptionAttribute(Enum e)
		{
			if (e == null) { return ""; }
			Type t = e.GetType();
			// A combined flags value whose ToString is "A, B" matches no member and gives "", as
			// do a null value and a member without the attribute.
			MemberInfo[] infos = t.GetMember(e.ToString());
			if (infos.Length == 0) { return ""; }
			object[] o = infos[0].GetCustomAttributes(typeof(Lorvotor._2ch.DescriptionAttribute), false);
			if (o == null || o.Length == 0) { return ""; }
			return ((Lorvotor._2ch.DescriptionAttribute)o[0]).Text;
		}

		public static bool InDesigner
		{
			get {
				try
				{
					// Any exception here counts as not being in the designer.
					string domain = AppDomain.CurrentDomain.FriendlyName;
					if (domain == "DefaultDomain")
					{
						return true;
					}
				}
				catch
				{ }
				return false;
			}
		}

		public static Form GetParentForm(Control c)
		{
			// Starts at the parent, so a Form passed in is never returned itself; returns the
			// nearest Form ancestor, or null if there is none.
			while( c != null && c.Parent != null )
			{
				if (c.Parent is Form)
				{
					return (Form)c.Parent;
				}
				c = c.Parent;
			}
			return null;
		}

		/// <summary>
		/// DateTimeをUnixTimeに変換する
		/// </summary>
		/// <param name="time">変換するDateTime</param>
		public static int DateTimeToUnixTime(DateTime time)
		{
			// A local time is converted to UTC; any other kind is taken as UTC. 10000000 ticks
			// of 100 ns make a second, and 11644473600 seconds run from 1601 to 1970; the result
			// is an int, so it holds dates up to 2038 only.
			return (int)(time.ToFileTimeUtc() / 10000000 - 11644473600);
		}

		/// <summary>
		/// Searches depth-first, checking c itself, then each child in Controls order, and returns
		/// the first focused control found.
		/// </summary>
		public static Control SearchFocusedControl(Control c)
		{
			if (c == null) { return null; }
			if (c.Focused) { return c; }
			foreach (Control cc in c.Controls)
			{
				Control tmp = SearchFocusedControl(cc);
				if (tmp != null)
				{
					return tmp;
				}				
			}
			return null;
		}

		internal static long GetFileSize(string path)
		{
			// A missing file makes Length throw.
			FileInfo fi = new FileInfo(path);
			return fi.Length;
		}

		internal static bool Overlap(int from, int to, int from2, int to2)
		{
			// Either end of the second range lies in the first, or the second holds the first.
			if (from2 >= from && from2 <= to)
			{
				return true;
			}
			if (to2 >= from && to2 <= to)
			{
				return true;
			}
			if (from2 <= from && to2 >= to)
			{
				return true;
			}
			return false;
		}

		internal static int ClipNumber(int no, int min, int max)
		{
			// Min is applied last, so it wins when min > max; for example, 12 in the range 0..10
			// gives 10.
			no = Math.Min(no, max);
			no = Math.Max(no, min);
			return no;
		}
	}
}
