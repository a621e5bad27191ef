using System;
using System.Diagnostics;
using System.IO;

namespace Y2.Tests
{
	/// <summary>
	/// The stub 2ch server on a free port, serving a copy of tests/data; the program reaches it
	/// through http_proxy as the README's start command does.
	/// </summary>
	public static class Server
	{
		static Process s_Process;
		public static readonly System.Collections.Concurrent.ConcurrentQueue<string> Log = new System.Collections.Concurrent.ConcurrentQueue<string>();
		public static readonly string Data = Path.Combine(Path.GetTempPath(), "y2-test-data");

		static string Source(string name)
		{
			string dir = App.Root;
			while (!File.Exists(Path.Combine(dir, "stubs", "bbs_server.py"))) dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, name);
		}

		/// <summary>Starts the server once, and lays its data anew.</summary>
		public static void Start()
		{
			if (Directory.Exists(Data)) Directory.Delete(Data, true);
			Copy(Source("tests/data"), Data);
			if (s_Process != null) return;
			ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Source("stubs/bbs_server.py") + "\" \"" + Data + "\" 0");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			s_Process = Process.Start(info);
			s_Process.ErrorDataReceived += (s, e) => { if (e.Data != null) Log.Enqueue(e.Data); };
			s_Process.BeginErrorReadLine();
			string port = s_Process.StandardOutput.ReadLine();
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
			// the runner unloads the test domain before the process ends
			EventHandler stop = (s, e) => { try { s_Process.Kill(); } catch { } };
			AppDomain.CurrentDomain.ProcessExit += stop;
			AppDomain.CurrentDomain.DomainUnload += stop;
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}

		/// <summary>Has the server send a thread's dat as a slow line does.</summary>
		public static void Slow(string board, string key)
		{
			File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Data, board, "slow")).FullName, key), "");
		}

		/// <summary>Appends a post to a thread of the server's data, as another reader would.</summary>
		public static void AddPost(string board, string key, string body)
		{
			string path = Path.Combine(Data, board, "dat", key + ".dat");
			File.AppendAllText(path, "名無し<><>2023/11/16(木) 10:00:00 ID:zzzz0000<> " + body + " <>\n", System.Text.Encoding.GetEncoding(932));
			File.SetLastWriteTime(path, DateTime.Now.AddSeconds(5));
		}
	}
}
