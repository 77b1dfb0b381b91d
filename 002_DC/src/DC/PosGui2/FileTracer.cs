/*
 * Writes time-stamped trace lines to a log file in code page 1251. When daily mode is on, it
 * starts a new file each day. Write, WriteLine and TraceEvent each take the shared lock and get
 * the writer from GetStreamWriter. GetStreamWriter opens the file on first use, reopens it when
 * the day changes and drops writes for five seconds after a failed open. A two-second timer
 * flushes only when something was written since its last tick. Close writes a closing line and
 * drops the writer, so the next write opens the file again.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DC.PosGui2
{
	internal class FileTracer : TraceListener
    {
		private readonly string filePrefix;
		private readonly string fileExtension;
		private readonly bool _isDaily;
		/// <summary>
		/// Until this moment GetStreamWriter returns null and every write is dropped; MinValue lets
		/// the first write through.
		/// </summary>
		DateTime writeEnable = DateTime.MinValue;
		/// <summary>
		/// Static, so every FileTracer instance writes through the same writer.
		/// </summary>
		private static StreamWriter fstream;
		// Writers, Close and the flush timer share the static writer, so they take this lock.
		private static readonly object fstreamLock = new object();
		private readonly System.Text.Encoding targetEncoding;
		/// <summary>
		/// Set by each write and cleared by the timer tick, so the timer flushes only when there is
		/// new data.
		/// </summary>
		private bool isData;
		/// <summary>
		/// Day of month of the last write; 0 means nothing has been written yet.
		/// </summary>
		private Int32 LastWriteDay;
		private readonly System.Timers.Timer oTimer;

        public FileTracer(string _filePrefix, string _fileExtension)
		{
		    filePrefix = _filePrefix;
		    fileExtension = _fileExtension;
			targetEncoding = System.Text.Encoding.GetEncoding(1251);
	        oTimer = new System.Timers.Timer();
			oTimer.Elapsed += OnTimedEvent;
			// The flush timer starts here and ticks every 2000 ms for the life of the listener.
			oTimer.Interval = 2000;
			oTimer.Enabled = true;
		}

		public FileTracer(string filePrefix, string fileExtension, bool isDaily) : this(filePrefix, fileExtension)
		{
			_isDaily = isDaily;
		}

		public override void Close()
		{
			lock (fstreamLock)
			{
				if (fstream != null)
				{
				    fstream.WriteLine(GetDataTime() + "Log closed...\tID{0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
					fstream.Flush();
					fstream.Close();
					fstream = null;
				}
			}
		}

		public new void Dispose()
		{
			Close();
			base.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			Close();
			oTimer.Dispose();
			base.Dispose(disposing);
		}

		public override void Flush()
		{
			lock (fstreamLock)
			{
				if (fstream != null)
					fstream.Flush();
			}
			base.Flush();
		}

		public override void Write(string s)
		{
			lock (fstreamLock)
			{
				StreamWriter stream = GetStreamWriter();
				if (stream != null)
				{
					stream.Write(s);
					isData = true;
				}
			}
		}

		public override void WriteLine(string s)
		{
			lock (fstreamLock)
			{
				StreamWriter stream = GetStreamWriter();
				if (stream != null)
				{
					// The line gets a time prefix first and the managed thread id last.
					stream.WriteLine(GetDataTime() + s + "\tID" + System.Threading.Thread.CurrentThread.ManagedThreadId);
					isData = true;
				}
			}
		}

		public override void TraceEvent
		(
		 TraceEventCache eventCache,
		 string source,
		 TraceEventType eventType,
		 int id,
		 string message
		)
		{
			// A null Filter lets every event through.
			if ((Filter == null) || Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
			{
				lock (fstreamLock)
				{
					StreamWriter stream = GetStreamWriter();
					if (stream != null)
					{
						// TraceEventCache.DateTime is UTC, so it is converted to local time to
						// match the stamp GetDataTime puts on other lines.
						string _dtime = GetDataTime(eventCache.DateTime.ToLocalTime());
						stream.WriteLine(_dtime + message + "\tID" + eventCache.ThreadId);
						isData = true;
					}
				}
			}
		}

		public override void TraceEvent
		(
		 TraceEventCache eventCache,
		 string source,
		 TraceEventType eventType,
		 int id,
		 string format,
		 params object[] args
		)
		{
			TraceEvent(eventCache, source, eventType, id, string.Format(format, args));
		}

		private static string GetDataTime(DateTime? dt = null)
		{
			// The stamp is two-digit day, month and year, then 24-hour time with milliseconds,
			// then a space.
			return string.Format("{0:dd.MM.yy HH:mm:ss.fff} ", dt ?? DateTime.Now);
		}


		private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
		{
			lock (fstreamLock)
			{
				if (fstream != null)
				{
					if (isData)
					{
						fstream.Flush();
					}
					isData = false;
				}
			}
		}

		private StreamWriter GetStreamWriter()
		{
			DateTime dtNow = DateTime.Now;
			if (writeEnable > dtNow)
				return null;

			if (LastWriteDay == 0)
			{
				LastWriteDay = dtNow.Day;
			}
			else
			{
				if (_isDaily)
				{
					if (LastWriteDay != dtNow.Day)
					{
						// Close takes fstreamLock again; C# locks are re-entrant, so this nested
						// call from a writing method does not deadlock.
						Close();
						LastWriteDay = dtNow.Day;
					}
				}
			}

			if (fstream == null)
			{
				// In daily mode the name is the prefix, then the date as eight digits (year,
				// month, day), then the extension.
				string fileName = _isDaily ? filePrefix + String.Format("{0:yyyyMMdd}", dtNow) + fileExtension : filePrefix + fileExtension;
				fileName = Environment.ExpandEnvironmentVariables(fileName);
				string directory = Path.GetDirectoryName(fileName);
				if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				{
					try
					{
						// A failure here is ignored; the open below then fails and starts the
						// five-second pause.
						Directory.CreateDirectory(directory);
					}
					catch
					{ }
				}
				try
				{
					// Opens in append mode with a 262144-byte buffer, so lines stay in memory
					// until a flush or Close.
					fstream = new StreamWriter(fileName, true, targetEncoding, 262144);
				}
				catch (Exception)
				{
					writeEnable = DateTime.Now + TimeSpan.FromSeconds(5);
					fstream = null;
				}
			}
			return fstream;
		}
	}
}
