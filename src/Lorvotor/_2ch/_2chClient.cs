/*
 * Downloads 2ch resources over HTTP into one shared 1 MB buffer, either blocking with Get, which
 * decodes the whole body into a string, or on a new thread with GetAsync, which reports progress
 * and the end through DataArrived. Both paths hold m_Semaphore for the whole transfer, so requests
 * on one client run one at a time, and a newcomer sets m_SuspendRequested so a reader inside its
 * loop closes and returns. gzip bodies are unpacked with SharpZipLib's GZipInputStream. The async
 * path rejects a body whose first line is html and turns failures into a status code for a final
 * callback instead of throwing.
 */
using System;
using System.Net;
using Lorvotor.Net;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using Lorvotor.Common;
using System.Text;




namespace Lorvotor._2ch
{
	public class _2chClient
	{
		/// <summary>
		/// Means no last-modified time: GetAsyncThread sends If-Modified-Since only for later
		/// values.
		/// </summary>
		static public readonly DateTime DefaultDate = new DateTime(2000,1,1);


		public _2chClient()
		{
		}

		#region メンバ
		private string m_Url;
		private System.DateTime m_IfModifiedSince;
		private int    m_Range;
		private int    m_ResNo;

		public volatile bool m_Connecting = false;
		public volatile bool m_SuspendRequested = false;

		/// <summary>
		/// Last async response that passed the status check; the failure handler closes it.
		/// </summary>
		public HttpWebResponse m_Response = null;

		
		/// <summary>
		/// Every request reads into this one array and DataArrived handlers get the array itself,
		/// valid up to the yet count; a body must stay under 1 MB.
		/// </summary>
		private byte [] m_Buff = new byte[1024*1024];		//!< async結果格納用バッファ
		public volatile object m_Semaphore = new Object();

		/// <summary>
		/// When set, requests ask for gzip; ranged async requests do not.
		/// </summary>
		public bool m_Gzip = true;


		public string Referer = "";
		public string UserAgent = _2chManager.USER_AGENT;
		#endregion

		#region イベントハンドラ

		/// <summary>
		/// yet is bytes read so far, total the expected length and last marks the final call;
		/// setting cancel stops the read loop.
		/// </summary>
		public delegate void DataArrivedEventHandler(_2chClient client, byte [] buff, int yet, int total, bool last, HttpStatusCode result, ref bool cancel);

		private DataArrivedEventHandler m_DataArrived;

		public event DataArrivedEventHandler DataArrived
		{
			// Handler list changes are synchronized on this instance.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_DataArrived += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_DataArrived -= value;
			}
		}
		public virtual void OnDataArrived(int yet, int total, bool last, HttpStatusCode result, ref bool cancel)
		{
			if (m_DataArrived != null)
			{
				m_DataArrived(this, m_Buff, yet, total, last, result, ref cancel);
			}
		}
        #endregion


        #region Httpリクエスト

		/// <summary>
		/// 通信を開始する。
		/// </summary>
		/// <param name="url">取得するurl。</param>
		public _2chResponse Get(string url)
		{
			// Decodes with MS932.
			return  Get( url, _2chManager.MS932 );
		}
	
		
		/// <summary>
		/// Returns null if another request asked this one to stop; a WebException from GetResponse,
		/// e.g. for an error status, reaches the caller after finally has released the lock.
		/// </summary>
		public _2chResponse Get(string url, Encoding enc)
		{
			Lorvotor.Common.StopWatch watch = new StopWatch();
			watch.Start();
			
			// A new request made while another is reading asks that reader to close and return,
			// and waits until it has let go of the buffer; that request is spent then. Both flags
			// are reset in finally.
			if ( m_Connecting )
				m_SuspendRequested = true;

			Monitor.Enter( m_Semaphore );
			try
			{
				m_SuspendRequested = false;
				m_Connecting = true;

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create( url );
				request.UserAgent = UserAgent;
				if ( m_Gzip )
				{	
					request.Headers.Add("Accept-Encoding", "gzip");
				}

				HttpWebResponse response = (HttpWebResponse)request.GetResponse();

				// ストリームの取得
								
				Stream stream = response.GetResponseStream();

				// Unpacked only when the server says it used gzip.
				if ( response.ContentEncoding == "gzip" )
				{
					stream = new GZipInputStream( stream );
				}

				int len = 0;
				int readlen;
				// Reads until Read returns 0; len may never reach the buffer length, so a body of
				// exactly 1 MB also throws.
				do
				{
					readlen = stream.Read(m_Buff, len, m_Buff.Length - len);
					if ( m_SuspendRequested )
					{
						response.Close();
						return null;
					}

					len += readlen;

					if ( len >= m_Buff.Length )
					{
						throw new Exception("2chアクセス用バッファが足りません" );
					}

				}while ( readlen != 0 );


				// The response is closed before the body is decoded and is returned with it.
				response.Close();

				string body = enc.GetString( m_Buff, 0, len );

				_2chResponse ret = new _2chResponse();
				ret.Response = response;
				ret.Body = body ;
				return ret;
			}
			finally
			{
				m_Connecting = false;
				m_SuspendRequested = false;
				Monitor.Exit( m_Semaphore );
			}
		}

		/// <summary>
		/// 通信を開始する。
		/// </summary>
		/// <param name="url">取得するurl。</param>
		public void GetAsync(string url, bool use_event)
		{
			// Whole-file request: DefaultDate sends no If-Modified-Since and range 0 no Range
			// header.
			GetAsync( url, DefaultDate, 0, use_event );
		}

		/// <summary>
		/// 通信を開始する。
		/// </summary>
		/// <param name="url">取得するurl。</param>
		/// <param name="mod">last-modified時刻。</param>
		/// <param name="range">取得を開始するバイト位置。</param>
		public void GetAsync(string url, DateTime mod, int range, bool use_event)
		{
			// Parameters pass through fields that the new thread reads when it runs; the call
			// returns at once and results come only through DataArrived.
			m_Url        = url;
			this.m_IfModifiedSince = mod;
			m_Range      = range;
			m_ResNo      = -1;

			ThreadStart ts = new ThreadStart( this.GetAsyncThread );
			Thread thread = new Thread( ts );
			thread.Start();

		}

		/// <summary>
		/// Every run that gets past the lock ends with a call whose last is true, except when a
		/// newer request stops it.
		/// </summary>
		public void GetAsyncThread()
		{			
			NetUtil.ConnectForUrl( m_Url );

			bool cancel = false;
			// As in Get: an earlier reader is asked to stop, and this one waits until it has.
			if ( m_Connecting ){
				m_SuspendRequested = true;
			}

			Monitor.Enter( m_Semaphore );
			try{
				m_SuspendRequested = false;
				m_Connecting = true;


				HttpWebRequest request = (HttpWebRequest)WebRequest.Create( m_Url );
				request.UserAgent = UserAgent;
				
				if ( m_IfModifiedSince > DefaultDate )
				{
					request.IfModifiedSince = m_IfModifiedSince;
				}
				// A byte Range from m_Range resumes a download; gzip is asked for only on
				// whole-file requests.
				if ( m_Range > 0 )
				{
					request.AddRange("bytes", m_Range );
				}
				else if ( m_Gzip )
				{	
					request.Headers.Add("Accept-Encoding", "gzip");

				}
				if ( !string.IsNullOrEmpty( this.Referer ) )
				{
					request.Referer = Referer;
				}

				HttpWebResponse response = null;
				HttpStatusCode result = HttpStatusCode.OK;
				try
				{
					// GetResponse throws WebException for non-success statuses, such as 304 after
					// If-Modified-Since or 416 for a range past the end; the status is taken from
					// it, and 500 is used when there is no HTTP response.
					response = (HttpWebResponse)request.GetResponse();
					result = response.StatusCode;
				}
				catch ( WebException e )
				{
					if ( e.Response == null )
					{
						result = HttpStatusCode.InternalServerError;
					}
					else if ( e.Response is HttpWebResponse )
					{
						HttpWebResponse r = (HttpWebResponse)e.Response;
						result = r.StatusCode;
					}
					else
						result = HttpStatusCode.InternalServerError ;
						
				}


				// Only 200 and 206 continue; anything else ends with one data-less final call,
				// e.g. a 304 gives yet 0, total 0, last true, NotModified.
				if ( response == null ||
					(response.StatusCode != HttpStatusCode.OK &&
					 response.StatusCode != HttpStatusCode.PartialContent ))
				{
					OnDataArrived(0, 0, true, result, ref cancel);
					if ( response != null )
						response.Close();

					return;
				}

				// Kept so the failure handler can close it. ContentLength below is -1 when absent,
				// and for gzip it counts compressed bytes while len counts unpacked ones.
				m_Response = response;

				// コンテント長を取得
				int total = (int)response.ContentLength;

				// ストリームの取得
				Stream stream = null;

				if ( response.ContentEncoding == "gzip" )
				{
					stream = new GZipInputStream( response.GetResponseStream() );
				}
				else
				{
					stream = response.GetResponseStream();
				}

				int len = 0;
				
				bool isHtml = false;
				// Each pass appends one read; once the first line is whole and not html, handlers
				// get the running count, e.g. reads of 4000 then 3000 bytes give yet 4000 then
				// 7000, and no progress call comes before that.
				do
				{
					// 表示するデータを読み込む
					int rlen = stream.Read(m_Buff, len, m_Buff.Length - len);

					if ( m_SuspendRequested ){
						response.Close();
						return;
					}

					len += rlen;

					if ( len >= m_Buff.Length )
					{
						throw new Exception("2chアクセス用バッファが足りません" );
					}

					if ( rlen == 0 )
					{
						// A body whose first line never ends is no dat either.
						isHtml = len > 0 && Array.IndexOf<byte>( m_Buff, (byte)'\n', 0, len) < 0;
						break;
					}
					
					// 1行目に htmlがあったらダメ。
					int pos = Array.IndexOf<byte>( m_Buff, (byte)'\n', 0, len);
					if ( pos < 0 )
					{
						// The first line is not whole yet: read on.
						continue;
					}

					string msg = _2chManager.MS932.GetString( m_Buff, 0, pos );
					// The first line is checked before the progress call of the same pass, so an
					// html page reaches handlers only as the final ServiceUnavailable call.
					if ( msg.StartsWith("<html>", StringComparison.OrdinalIgnoreCase ) )
					{
						isHtml = true;
						break;
					}


					// A handler may set cancel to stop reading; the final call still follows.
					OnDataArrived(len, total, false, response.StatusCode, ref cancel);
				}while ( cancel == false );


				// The response is closed after the final callback, which still reads it.
				if ( isHtml )
				{
					// html だったら無視する。
					OnDataArrived(len, len, true, HttpStatusCode.ServiceUnavailable, ref cancel);
				}
				else
					OnDataArrived(len, len, true, response.StatusCode, ref cancel);

				response.Close();
			}
			catch ( Exception )
			{
				// A body past the buffer or a failed read ends the download as a failed one, as a
				// network error does, instead of ending the process.
				if ( m_Response != null )
					m_Response.Close();
				OnDataArrived(0, 0, true, HttpStatusCode.InternalServerError, ref cancel);
			}
			finally
			{
				// Runs on every exit, early returns included, so the lock is released and the
				// flags are cleared for the next request.
				m_Connecting = false;
				m_SuspendRequested = false;
				Monitor.Exit( m_Semaphore );
			}
		}

#endregion

	}
}
