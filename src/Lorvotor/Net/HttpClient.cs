/*
 * Sends one HTTP/1.0 GET at a time over a raw TCP socket to a host resolved once at construction,
 * and returns the whole reply, headers included, as one decoded string. Each Get opens a fresh
 * connection, writes the request and reads into one shared buffer until the server closes;
 * GetByResult hands that text to HttpResult.Parse.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;

using Lorvotor.Common;

namespace Lorvotor.Net
{
	public class HttpClient
	{
		public static readonly String DefaultUserAgent = "Mozilla/1.0(Y2/1.00)";

		private string m_HostName;
		private int m_Port;
		private IPAddress m_IpAddress;
		private Socket m_Socket;
		private byte[] m_Buff;
		private String m_UserAgent = DefaultUserAgent;

		public HttpClient(string hostName) : this(hostName, 80, 1024 * 100, DefaultUserAgent){}
		
		public HttpClient(string hostName, int port, int bufferSize, String userAgent)
		{
			m_HostName = hostName;
			m_Port = port;

			IPHostEntry iphe = System.Net.Dns.GetHostEntry(hostName);
			if(iphe.AddressList == null || iphe.AddressList.Length == 0)
			{
				throw new ArgumentException("Lorvotor.Net.HttpClient: hostName["+hostName+"] は見つかりません。");
			}
			// Only the first resolved address is used, and later requests never resolve the name
			// again.
			m_IpAddress = iphe.AddressList[0];

			m_Buff = new byte[bufferSize];

			m_UserAgent = userAgent;
		}

		public string Get(String path)
		{
			// Code page 932 is Shift_JIS; no extra headers are sent.
			return Get(path,Encoding.GetEncoding(932),"");
		}

		public string Get(String path, Encoding enc, string exHeader)
		{
			if (m_Socket == null)
			{
				IPEndPoint ipe = new IPEndPoint(m_IpAddress, 0);
				m_Socket = new Socket(ipe.AddressFamily,
							 SocketType.Stream,
							 ProtocolType.Tcp);
			}
			//送受信チャンクサイズ
			int ChunkSize = 32767;
			//通信中の場合は一度通信を終了
			if(m_Socket.Connected)
			{
				// A socket that has connected once cannot connect again, so it is replaced before
				// each later request.
				m_Socket.Shutdown(SocketShutdown.Both);
				m_Socket.Close();
				m_Socket = new Socket(m_IpAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			}
			//文字列をbyte型配列に変換送信
			String data = "GET {0} HTTP/1.0\r\n"+
				"HOST:{1}\r\n"+
				"User-Agent:{2}\r\n"+
				"{3}\r\n";
			// exHeader is placed raw before the closing blank line, so it must be empty or end
			// with its own CRLF.
			String command = String.Format(data,path, m_HostName,m_UserAgent,exHeader);
			byte[] byteData = enc.GetBytes (command);
			IPEndPoint remoteEP = new IPEndPoint(this.m_IpAddress,m_Port);

			m_Socket.Connect (remoteEP);

			m_Socket.Send(byteData);

			int totalRes = 0;
			while(true)
			{
				// Each read appends after the previous ones; once the buffer is full the requested
				// length is zero, Receive returns 0 and the reply is cut at the buffer size.
				int res = m_Socket.Receive(m_Buff, totalRes, m_Buff.Length -totalRes, SocketFlags.None);
				totalRes += res;
				//resが0の時は通信終了
				if(res == 0)
					break;
				//resがチャンクサイズの時は受信動作を継続
				if(res == ChunkSize)
					continue;
			}

			if(totalRes == 0)
			{
				return String.Empty;
			}

			return enc.GetString(m_Buff,0,totalRes);
		}
		public HttpResult GetByResult(String path)
		{
			return HttpResult.Parse(Get(path));

		}

	}
}
