/*
 * A trace listener that appends timestamped lines to a Windows-1251 text file, which it opens
 * lazily on the first write. In daily mode the file name carries today's date, and the file is
 * swapped for a new one when the day changes. Every access to the shared writer and to the isData
 * flag takes fstreamLock, including the two-second timer that flushes the buffer only if something
 * was written since its last tick. Close writes a closing line and drops the writer, and the next
 * write reopens the file in append mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Timers;

namespace DualConnectorTestXml
{
    /// <summary>
    /// тестовый тарейсер обращений
    /// </summary>
    public class FileTracer: TraceListener
    {
        private readonly string filePrefix;
        private readonly string fileExtension;
        private readonly bool _isDaily;

        private StreamWriter fstream;
        // Writers, Close and the flush timer share the writer, so they take this lock.
        private readonly object fstreamLock = new object();
        private readonly System.Text.Encoding targetEncoding;
        private bool isData;
        private int LastWriteDay;
        private readonly System.Timers.Timer oTimer;

        /// <summary>
        /// конструктор тарейсера обращений
        /// </summary>
        /// <param name="filePrefix">лог-файл</param>
        /// <param name="fileExtension">расширение файла</param>
        public FileTracer(string filePrefix, string fileExtension)
        {
            this.filePrefix = filePrefix;
            this.fileExtension = fileExtension;
            targetEncoding = System.Text.Encoding.GetEncoding(1251);
            oTimer = new System.Timers.Timer();
            oTimer.Elapsed += OnTimedEvent;
            // While writes are arriving, about two seconds of output at most stays in the buffer
            // before the timer flushes it.
            oTimer.Interval = 2000;
            oTimer.Enabled = true;
        }

        public FileTracer(string filePrefix, string fileExtension, bool isDaily): this(filePrefix, fileExtension)
        {
            // It is safe to set this after the chained constructor has started the timer, because
            // no file is opened before the first write.
            _isDaily = isDaily;
        }


        public override void Close()
        {
            lock (fstreamLock)
            {
                if (fstream != null)
                {
                    // The closing line uses the same layout as WriteLine: timestamp, text, then a
                    // tab and "ID" with the thread id.
                    fstream.WriteLine(GetDataTime(null) + "Log closed...\tID{0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
                    fstream.Flush();
                    fstream.Close();
                    // Clearing the writer makes a repeated Close do nothing and lets
                    // GetStreamWriter reopen the file on the next write.
                    fstream = null;
                }
            }
        }

        public void Dispose()
        {
            Close();
            // base.Dispose() calls Dispose(true), which runs Close a second time (a no-op by then)
            // and also disposes the timer.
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
                {
                    fstream.Flush();
                }
            }
            base.Flush();
        }

        public override void Write(string s)
        {
            lock (fstreamLock)
            {
                // Unlike WriteLine, raw text is written here with no timestamp or thread id.
                GetStreamWriter().Write(s);
                isData = true;
            }
        }

        public override void WriteLine(string s)
        {
            lock (fstreamLock)
            {
                // For example, "x" written on thread 7 at 14:05:03.250 gives "dd MMM 14:05:03.250
                // x\tID7", where the day and month name are formatted according to the current
                // culture.
                GetStreamWriter().WriteLine(GetDataTime(null) + s + "\tID" + System.Threading.Thread.CurrentThread.ManagedThreadId);
                isData = true;
            }
        }

        /// <summary>
        /// Trace event
        /// </summary>
        /// <param name="eventCache">EVent cache of the trace event</param>
        /// <param name="source">сообщение</param>
        /// <param name="eventType">тип</param>
        /// <param name="id">тип</param>
        /// <param name="message">message</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // With no Filter every event is written; otherwise the filter decides, looking only at
            // the message text.
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                // The timestamp comes from the event cache, converted to local time, and is built
                // before the lock is taken. The thread id also comes from the cache.
                string dt = GetDataTime(eventCache.DateTime.ToLocalTime());
                lock (fstreamLock)
                {
                    GetStreamWriter().WriteLine(dt + message + "\tID" + eventCache.ThreadId);
                    isData = true;
                }
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // The message is formatted first, so the filter in the other overload sees the final
            // text.
            TraceEvent(eventCache, source, eventType, id, string.Format(format, args));
        }

        private static string GetDataTime(DateTime? dt)
        {
            return string.Format("{0:dd MMM HH:mm:ss.fff} ", dt ?? DateTime.Now);
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; the lock keeps writers out until the flag is cleared.
            lock (fstreamLock)
            {
                if (fstream != null)
                {
                    if (isData)
                    {
                        fstream.Flush();
                    }
                    // The flag is cleared inside the same lock as the flush, so no write can slip
                    // in between the flush and the reset.
                    isData = false;
                }
            }
        }

        private StreamWriter GetStreamWriter()
        {
            DateTime now = DateTime.Now;
            // Zero means nothing has been written yet, since a day of the month is always between
            // 1 and 31.
            if (LastWriteDay == 0)
            {
                LastWriteDay = now.Day;
            }
            else if (_isDaily && LastWriteDay != now.Day)
            {
                // Close takes fstreamLock again while this thread already holds it; Monitor locks
                // are reentrant, so this works, and the closing line goes to the previous day's
                // file.
                Close();
                LastWriteDay = now.Day;
            }
            if (fstream == null)
            {
                // For example, prefix "log\trace" with extension ".txt" gives "log\trace.txt", or
                // in daily mode "log\trace" followed by today's date as yyyyMMdd and then ".txt".
                var outputFile = _isDaily ? filePrefix+string.Format("{0:yyyyMMdd}",now) + fileExtension: filePrefix + fileExtension;
                string dirName = Path.GetDirectoryName(outputFile);
                if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
                {
                    try
                    {
                        // A failure here is ignored; if the directory is still missing, the
                        // StreamWriter constructor below throws instead.
                        Directory.CreateDirectory(dirName);
                    }
                    catch { }
                }
                // The file is opened in append mode with a 256 KB buffer, so it is the timer or
                // Close that pushes output to disk.
                fstream = new StreamWriter(outputFile, true, targetEncoding, 1024*256);
            }
            return fstream;
        }
    }
}
