/*
 * Downloads one file over HTTP with BestHTTP into the local asset folder, either saved as is or
 * unzipped from a ".zip" variant of the URL. Each call to download builds its own
 * "@FileDownloader" game object, whose coroutine sends a streaming request. BestHTTP's streaming
 * callback queues the received chunks in a JHStream, and a worker thread drains that queue to
 * disk, either directly or through a ZipInputStream. The coroutine polls the thread every frame
 * and closes the stream after three seconds without progress. It then raises the error or complete
 * event and destroys its object. The RequestState is shared by the callbacks, the worker thread
 * and the coroutine.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using BestHTTP;
using System.Security.Cryptography;
using UnityEngine;

namespace Evrera.Net
{
	public class FileDownloader : MonoObject
	{
		// 타임 아웃
		private const int WebReqeustTimeout = 10 * 1000;	// 10 secs

		// 버퍼 사이즈
		private const int BufferSize = 10 * 1024;			// 10 kbytes

		// 다운로드 타입
		public enum DownloadType
		{
			/// <summary>
			/// Saves the response body as a file named after the last segment of the URL.
			/// </summary>
			DOWNLOAD,
			/// <summary>
			/// Requests filePath + ".zip" and extracts every file entry flat into the asset folder.
			/// </summary>
			UNZIP
		}

		// 다운 진행상황 시그널
		public delegate void __OnDownloadProgressChangedDelegate( string sFileName, int nDownloaded, int nLength );
		/// <summary>
		/// Raised from the BestHTTP progress callback with the request URI text, not the name
		/// passed to download.
		/// </summary>
		public static event __OnDownloadProgressChangedDelegate onDownloadProgress;

		// 에러 시그널
		public delegate void __OnDownloadErrorDelegate( RequestState state );
		/// <summary>
		/// Receives the whole state; internalException holds the cause, including
		/// FileDownloadWrongFileSizeException when the size check fails.
		/// </summary>
		public static event __OnDownloadErrorDelegate onDownloadError;

		// 완료 시그널
		public delegate void __OnDownloadCompleteDelegate( string url );
		/// <summary>
		/// These static events are shared by every downloader instance; reset() clears all four.
		/// </summary>
		public static event __OnDownloadCompleteDelegate onDownloadComplete;

		// 스타트 시그널
		public delegate void __OnDownloadStartDelegate( string url );
		public static event __OnDownloadStartDelegate onDownloadStart;

		// 다운받은 파일이 저장될 경로
		string _sDownloadedAssetPath;

		// 현재 리퀘스트
		RequestState currentRequestState;

		// 다운받을 파일의 정보
		public class RequestState
		{
			public Exception internalException;
			/// <summary>
			/// Written on the worker thread by _readFromStream and read on the main thread; in
			/// UNZIP mode it counts uncompressed bytes.
			/// </summary>
			public long byteDownloaded;
			public long byteTotal;
			/// <summary>
			/// A value of zero or less makes the size check pass without comparing.
			/// </summary>
			public long byteExpected;

			public float progressRate;

			public string filePath;
			public bool overwrite;

			public DownloadType fileDownloadType;

			/// <summary>
			/// Time.time of the last progress callback; the coroutine closes the stream when this
			/// is more than 3 seconds old.
			/// </summary>
			public float lastDownloadTime;
			public JHStream jhStream;

			/// <summary>
			/// Filled only in UNZIP mode, with rs.filePath rather than entry names, and at most
			/// once.
			/// </summary>
			public List<string> fileCreated = new List<string>();

			public RequestState()
			{
				byteDownloaded = 0;
				byteTotal = 0;
			}
		}

		public class FileDownloadWrongFileSizeException : Exception
		{
			public FileDownloadWrongFileSizeException() : base()
			{}
		}

		// 다운로드 예외 처리
		public class FileDownloadException : Exception
		{
			public enum ExceptionType
			{
				FileAlreadyExists
			}

			public RequestState State;

			public FileDownloadException(ExceptionType type, Exception innerException = null) : base(type.ToString(), innerException)
			{ }
			
			public FileDownloadException(string message = null, Exception innerException = null) : base(message, innerException)
			{}
		}

		// 스트림 유틸
		public class JHStream : Stream
		{
			private RequestState mRequestState;
			private Queue<byte[]> queue;

			/// <summary>
			/// Tail of a chunk larger than the caller's buffer; it is served before the next queued
			/// chunk.
			/// </summary>
			byte[] remains;
			bool isClosed = true;

	        /// <summary>
	        /// Guards the queue between WriteStream on the streaming callback and Read on the
	        /// worker thread.
	        /// </summary>
	        object l = new object();
			
			public JHStream(RequestState rs)
			{
				mRequestState = rs;
				queue = new Queue<byte[]>();
				isClosed = false;
			}
			
			/// <summary>
			/// Copies the slice so the queued chunk no longer depends on the caller's buffer after
			/// the call returns.
			/// </summary>
			public void WriteStream(byte[] buffer, int pos, int length)
			{
				lock(l)
				{
					byte[] b = new byte[length];
					Array.Copy(buffer, pos, b, 0, length);
					queue.Enqueue(b);
				}
			}
			
			public void CloseStream()
			{
				isClosed = true;
			}
			
			public bool IsClosed { get { return isClosed; } }
			
			/// <summary>
			/// Returns at most one chunk per call and loops without waiting while the stream is
			/// open and empty. It returns 0 only once closed and drained, which ends the
			/// _readFromStream loop. Example: a 25000-byte chunk read with count 10240 comes back
			/// as 10240, 10240, then 4520.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				while(!isClosed || remains != null || queue.Count > 0)
				{
					if(remains != null)
						return CopyBuffer(remains, buffer, offset, count);
					else if(queue.Count > 0)
					{
						byte[] @sbyte = null;
						lock(l)
						{
							@sbyte = queue.Dequeue();
						}
						return CopyBuffer(@sbyte, buffer, offset, count);
					}
				}
				return 0;
			}
			
			/// <summary>
			/// Copies min(count, source.Length) bytes and keeps the rest in remains. For example,
			/// source 25000 with count 10240 leaves a 14760-byte remains.
			/// </summary>
			private int CopyBuffer(byte[] source, byte[] dest, int offset, int count)
			{
				int sourceCount = count;
				
				if(sourceCount > source.Length)
					sourceCount = source.Length;
				
				Array.Copy(source, 0, dest, offset, sourceCount);
				
				if(sourceCount < source.Length)
				{
					byte[] t = new byte[source.Length - sourceCount];
					Array.Copy(source, sourceCount, t, 0, source.Length - sourceCount);
					remains = t;
				}
				else
					remains = null;
				
				return sourceCount;
			}
			
			public override void Flush()
			{
				throw new NotSupportedException ();
			}
			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException ();
			}
			public override void SetLength(long value)
			{
				throw new NotSupportedException ();
			}
			public override void Write(byte[] buffer, int offset, int count)
			{
				throw new NotSupportedException ();
			}
			public override bool CanRead
			{
				get { return true; }
			}
			public override bool CanSeek
			{
				get { return false; }
			}
			public override bool CanWrite
			{
				get { return false; }
			}
			public override long Length
			{
				get { throw new NotSupportedException (); }
			}
			public override long Position
			{
				get { throw new NotSupportedException (); }
				set { throw new NotSupportedException (); }
			}
		}

		/// <summary>
		/// Static methods
		/// </summary>
		#region Static methods
		public static void reset()
		{
			onDownloadComplete = null;
			onDownloadProgress = null;
			onDownloadError = null;
			onDownloadStart = null;
		}

		// on awake
		protected override void _onAwake()
		{
			// Each downloader object stores the asset folder (persistentDataPath with a trailing
			// slash) and creates it if it is missing.
			_sDownloadedAssetPath = FilePath.localAssetPath;

			// check directory
			MonoConsole.log("asset path:", _sDownloadedAssetPath);
			if(!Directory.Exists(_sDownloadedAssetPath))
			{
				Directory.CreateDirectory(_sDownloadedAssetPath);
			}

			gameObject.SetActive( true );
		}

		// 다운로드 요청
		public static bool download( string sFileName, long fileLength = 0, DownloadType downloadType = DownloadType.DOWNLOAD, bool overwrite = true ) {
			// fileLength becomes byteExpected, used by the size check after the download.
			RequestState rs = new RequestState() { filePath = sFileName, overwrite = overwrite, fileDownloadType = downloadType, byteExpected = fileLength };
			FileDownloader fdl = _createFileDownloader();

            MonoConsole.log("Start Download: {0}", sFileName);
			// Returns true once the coroutine is started; completion and failure are reported only
			// through the events.
			return fdl._startDownload( rs );
		}

		// 파일의 해쉬값을 얻음
		public static string getFileHash( string file )
		{
			string sHash = null;
			
			// Produces a 32-character lowercase hex MD5 of the file contents; File.OpenRead throws
			// if the file is missing.
			using( MD5 md5 = MD5.Create() )
			{
				using( FileStream stream = File.OpenRead( file ))
				{
					sHash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
				}
			}
			
			return sHash;
		}

		// 문자열의 해쉬값을 얻음
		public static string getStringHash( string str )
		{
			string sHash = null;
			
			using( MD5 md5 = MD5.Create() )
			{
				// Hashes the UTF-8 bytes of the string and returns the same lowercase hex form as
				// getFileHash.
				sHash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str))).Replace("-", string.Empty).ToLower();
			}
			
			return sHash;
		}

		// 파일 용량 알아오기
		public static long getFilesize( string sPath ) {
			// A missing file yields 0, the same as an empty file.
			if( File.Exists( sPath ) ) {
				FileInfo fi = new FileInfo( sPath );
				return fi.Length;
			}

			return 0;
		}

		// 다운로더 생성
		private static FileDownloader _createFileDownloader() {
            // 게임 오브젝트를 만들고 파일다운로더 컴포넌트를 붙인다.
            GameObject goFileDownloader = new GameObject( "@FileDownloader" );
            return goFileDownloader.AddComponent<FileDownloader>();
		}



		#endregion


		/// <summary>
		/// Member methods
		/// </summary>
		#region Member methods
		// 다운로드 시작
		bool _startDownload( RequestState rs ) {
			// Makes sure the asset folder exists before any output stream is opened.
			FilePath.createAssetFolder();

			if( rs == null ) {
				return false;
			}

			// 다운로드 시작
            StartCoroutine(_performDownloadWithBestHTTP(rs));

			return true;
		}

		// 다운로드 코루틴
		IEnumerator _performDownloadWithBestHTTP( RequestState rs ) {
			if( rs != null ) {
				// Each downloader object keeps its own request, so its callbacks act only on it.
				currentRequestState = rs;

				// 스타트 시그널 콜 하기
				if( onDownloadStart != null ) {
					onDownloadStart( rs.filePath );
				}

				BestHTTP.HTTPRequest request = null;
				Uri uri = null;

				if (rs.fileDownloadType == DownloadType.UNZIP) {
					uri = new Uri(rs.filePath+".zip");
				} else {
					uri = new Uri (rs.filePath);
				}

				// 리퀘스트 생성
				request = new BestHTTP.HTTPRequest(uri);
				// Streaming makes the body arrive through OnStreaming in fragments of up to about
				// 2 MB instead of being held whole.
				request.UseStreaming = true;
				request.StreamFragmentSize = 2 * 1024 * 1024; // 2 megabyte
				request.DisableCache = true;

				// 큐 초기화
				currentRequestState.jhStream = new JHStream(currentRequestState);
				// 리퀘스트에 이벤트 리스너를 등록
				request.OnProgress = _onProgressRequest;
				request.OnStreaming = _onStreaming;

				// 요청
				request.Send();

				// The disk and unzip work runs off the main thread, so the coroutine only polls.
				Thread thread = new Thread(_downloadThreadBestHTTP);
				thread.Priority = System.Threading.ThreadPriority.Highest;
				thread.Start(rs);

				float TIMEOUT = 3f;
				float prev = 0f;

				currentRequestState.lastDownloadTime = Time.time;
				// Join(0) checks for thread exit without blocking, so the loop yields once per
				// frame until the worker ends.
				while( !thread.Join (0) )
				{
					yield return null;

					// 인터넷이 끊길 때를 대비
					if(Time.time-currentRequestState.lastDownloadTime > TIMEOUT && !currentRequestState.jhStream.IsClosed)
					{
						currentRequestState.jhStream.CloseStream();
					}

					float r = Mathf.Clamp01( rs.byteExpected > 0 ? (float)rs.byteDownloaded / rs.byteExpected : 0 );
					float rate = r * 10;

					// 한 프레임 지난 후에 현재 진행더함
					if(prev < rate)
					{
						prev = rate;
					}
				}

				// 다운로드 다 받으면 정리하고, 에러가 없으면 OnComplete를 호출
				if(request.State != HTTPRequestStates.Finished) {
					request.Abort();
				}

				if(currentRequestState.internalException != null) {
					// 다운로드 중 에러 발생!
					if(onDownloadError != null)
						onDownloadError(currentRequestState);
				} else {
					// The size is checked only when the worker stored no exception.
					if(_isFilesizeOK(currentRequestState)) {
						MonoConsole.log("download completed\n"+rs.filePath);
						// 다운로드 완료
						if( onDownloadComplete != null )
							onDownloadComplete( currentRequestState.filePath );

						// 주기적인 GC 호출
						System.GC.Collect();
					} else {
						MonoConsole.warnning("File size error-", "expected:", rs.byteExpected, "downloaded:", rs.byteDownloaded);

						currentRequestState.internalException = new FileDownloadWrongFileSizeException();
						if( onDownloadError != null )
							onDownloadError( currentRequestState );
					}
				}
				// 다운로드가 완료되면 다운로더 오브젝트 제거
                Destroy(gameObject);
			}

            yield return null;
		}

		// 리퀘스트 프로그레스
		void _onProgressRequest( HTTPRequest request, int downloaded, int length )
		{
			if(onDownloadProgress != null)
				onDownloadProgress(request.Uri.ToString(), downloaded, length);

			if(currentRequestState != null)
			{
				// stream 중단
				if(currentRequestState.jhStream.IsClosed)
				{
					request.Abort();
					return;
				}

				currentRequestState.lastDownloadTime = Time.time;

				HTTPResponse response = request.Response;
				
				if(response != null && response.IsStreamingFinished) {
					currentRequestState.jhStream.CloseStream();
				}
			}
		}

		/// <summary>
		/// On pause the stream is closed, so the worker finishes with whatever was queued. The
		/// request is then aborted by the next callback or by the coroutine.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				// 서버 연결 끊기
				if(currentRequestState != null)
				{
					currentRequestState.jhStream.CloseStream();
				}
			}
		}
		
		// 받은 데이터를 처리
		void _onStreaming( HTTPRequest request, byte[] buffer, int pos, int length ) {
			if(currentRequestState == null)
				return;
			
			// 요청 처리가 끝나면 리턴
			HTTPResponse response = request.Response;

			if(currentRequestState.jhStream != null)
			{
				if(currentRequestState.jhStream.IsClosed){
					// 서버와 연결을 끊자
					request.Abort();
				}
				else
					currentRequestState.jhStream.WriteStream(buffer,pos,length);
			}
		}

		// 다운로드 스레드
		void _downloadThreadBestHTTP( object arg ) {
			RequestState rs = arg as RequestState;
			if (rs == null) {
				MonoConsole.warnning ("rs is null");
				return;
			}

			try {
			// 일반 다운로드
			if (rs.fileDownloadType == DownloadType.DOWNLOAD) {

				using(Stream outputStream = _getFileStream(_sDownloadedAssetPath+Path.GetFileName(rs.filePath), rs.overwrite)) {
					_readFromStream(rs, rs.jhStream, outputStream);
				}

			// 파일 압축 풀기
			} else if(rs.fileDownloadType == DownloadType.UNZIP) {

				// ZipInputStream reads the archive sequentially, which suits JHStream since it
				// cannot seek.
				using( ZipInputStream zis = new ZipInputStream(rs.jhStream, BufferSize)) {
					ZipEntry entry;

					// Entries are handled in archive order and directory entries are skipped.
					// Path.GetFileName drops entry folders, so same-named entries share one path
					// and overwrite decides what happens.
					while( (entry = zis.GetNextEntry()) != null ) {
						MonoConsole.log("is file?", entry.IsFile);

						// 지원하지 않는 압축 형식인 경우 exception
						if( !entry.IsCompressionMethodSupported() ) {
							throw new Exception( "Not supported compression method." );
						}

						// 파일인 경우 해당 파일 이름으로 파일 만들고 DL를 시작한다.
						if( entry.IsFile ) {
							if(!rs.fileCreated.Contains(rs.filePath))
							{
								rs.fileCreated.Add (rs.filePath);
							}

							using( Stream outputStream = _getFileStream(_sDownloadedAssetPath+Path.GetFileName(entry.Name), rs.overwrite) ) {
								MonoConsole.log("file create:", _sDownloadedAssetPath+Path.GetFileName(entry.Name));
								_readFromStream( rs, zis, outputStream );
								outputStream.Flush();
								outputStream.Close();
							}
						}
					}
				}
			}
			} catch (Exception e) {
				rs.internalException = e;
			}
		}

		// 파일사이즈가 제대로인지 확인
		bool _isFilesizeOK2(RequestState rs)
		{
			if(rs.fileCreated != null)
			{
				if(0 >= rs.byteExpected)
				{
					MonoConsole.warnning(rs.filePath, "rs.byteExpected is 0");
					return true;
				}

				string sLocalFilePath = _sDownloadedAssetPath+Path.GetFileName (rs.filePath);

				MonoConsole.highlight(getFilesize (sLocalFilePath), "/", rs.byteExpected);
				return rs.byteExpected == getFilesize (sLocalFilePath);
			}

			return false;
		}


		/// <summary>
		/// Compares byteExpected with the size on disk of the cut-down local name; a byteExpected
		/// of zero or less passes.
		/// </summary>
		bool _isFilesizeOK(RequestState rs)
		{
			string path = rs.filePath;
			string[] arr = Path.GetFileName(path).Split('_');
			// The file name is cut at its first '_'. For example, ".../asset_3" checks the local
			// file "asset".
			path = arr[0];
			string sLocalFilePath = _sDownloadedAssetPath+Path.GetFileName (path);
			if(rs.fileCreated != null)
			{
				if(0 >= rs.byteExpected)
				{
					MonoConsole.warnning(path, "rs.byteExpected is 0");
					return true;
				}

				long downloadedFileSize = 0;
				rs.fileCreated.ForEach(delegate(string file) {
					downloadedFileSize += getFilesize (sLocalFilePath);
				});	

				return rs.byteExpected == downloadedFileSize;
			}
			
			return false;
		}

		// 스트림에서 데이터를 읽는다.
		void _readFromStream( RequestState rs, Stream input, Stream output) {
			byte[] buffer = new byte[BufferSize];
			int read;
			
			while((read = input.Read(buffer, 0, buffer.Length)) > 0) {
				rs.byteDownloaded += read;
				
				output.Write(buffer, 0, read);
			}
		}

		// 파일 스트림을 얻음
		Stream _getFileStream( string filePath, bool overwrite ) {
			string directory = Path.GetDirectoryName(filePath);
			string filename = Path.GetFileName(filePath);
			
			// A path ending in a separator has no file name and is rejected before anything is
			// created.
			if(string.IsNullOrEmpty(filename))
			{
				throw new Exception("No filename");
			}
			
			// 디렉토리가 없으면 생성한다.
			if( !Directory.Exists( directory ) ) {
				Directory.CreateDirectory( directory );
			}
			
			// nomedia 업데이트
			string noMediaPath = Path.Combine(directory, ".nomedia");
			if(!System.IO.File.Exists(noMediaPath))
			{
				var f = System.IO.File.Create(noMediaPath);
				f.Close();
			}
			
			string path = Path.Combine (directory, filename);
			
			// An existing file is deleted when overwrite is set. Otherwise FileAlreadyExists is
			// thrown, which the worker stores as the download error.
			if(File.Exists(path)) {
				if (overwrite) {
					File.Delete (path);
				} else {
					throw new FileDownloadException (FileDownloadException.ExceptionType.FileAlreadyExists);
				}
			}
			return File.OpenWrite (path); 
		}

		#endregion
	}

}
