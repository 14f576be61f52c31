/*
 * Buffers text lines in memory and appends them to one file in batches. Open picks the file and,
 * in append mode, keeps it, or copies an oversized file to a .bak and empties it; otherwise it
 * truncates or creates the file. WriteLine(status, ...) picks a tag from resources and may add a
 * timestamp. It then hands the line to WriteLine(msg, force), which adds it to the buffer and
 * writes the buffer out when forced or when the buffered count reaches the threshold. Until Open
 * succeeds, these writes are skipped and the text stays buffered. The finalizer writes whatever is
 * still buffered.
 */
using System;
using System.IO;
using System.Text;

using Zensania.SOLVETRA.PCS.Properties;

namespace Zensania.SOLVETRA.PCS
{
    internal class Log
    {
        #region Internal properties

        /// <summary>
        /// Empty until Open is called. Open stores the path before trying the file, so Path holds
        /// it even when Open returned false.
        /// </summary>
        internal string Path
        {
            get
            {
                return _mFilePath;
            }
        }

        #endregion

        #region Fields

        private string _mFilePath = string.Empty;
        private StringBuilder _mTxtToWrite;
        private int _mMsgCount;
        private bool _mIsOpen;
        private bool _mAppendMode;
        private bool _mUseTimestamp;
        /// <summary>
        /// Checked only inside Open, against the file length divided by 1024 × 1024.
        /// </summary>
        private double _mMaxFileSize = 25;				// Mb
        /// <summary>
        /// Used only to size the buffer's initial capacity. For example, 10 messages × 100 gives
        /// 1000 characters.
        /// </summary>
        private const ushort MsgAverageLength = 100;	// characters
        /// <summary>
        /// Number of buffered lines that triggers a write. The parameterless constructor keeps 10.
        /// </summary>
        private ushort _msgstackcount = 10;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Log constructor
        /// </summary>
        internal Log()
        {
            _mMsgCount = 0;
            _mIsOpen = false;

            // A threshold of 1 makes each message go to the file as soon as it is written.
            if (_msgstackcount == 0)
                _msgstackcount++;

            _mTxtToWrite = new StringBuilder(_msgstackcount * MsgAverageLength);
        }

        /// <summary>
        /// Log constructor
        /// </summary>
        /// <param name="msgStackCount">Number of messages the log will buffer before writing them into the file.</param>
        /// <param name="append">Boolean indication : are messages appended to the log at start or not.</param>
        /// <param name="useTimestamp">Boolean indication : is timestamp used or not in log entries.</param>
        /// <param name="maxFileSize">Maximum log file size in Mb.</param>
        internal Log(ushort msgStackCount, bool append, bool useTimestamp, double maxFileSize)
        {
            _mMsgCount = 0;
            _mIsOpen = false;

            _mAppendMode = append;
            _mUseTimestamp = useTimestamp;
            // Zero or negative sizes fall back to 25. For example, 0 or -3 both become 25 Mb.
            _mMaxFileSize = (maxFileSize > 0 ? maxFileSize : 25);

            // Zero is raised to 1, so every message is written immediately rather than needing a
            // zero-size buffer.
            if (msgStackCount == 0)
                msgStackCount++;

            _msgstackcount = msgStackCount;

            _mTxtToWrite = new StringBuilder(_msgstackcount * MsgAverageLength);
        }

        /// <summary>
        /// Writes remaining buffered lines only if Open had succeeded.
        /// </summary>
        ~Log()
        {
            if (_mIsOpen)
                Close();
        }

        #endregion

        #region File handling

        private void Close()
        {
            // With nothing buffered it returns at once and leaves _mIsOpen as it was.
            if (_mMsgCount <= 0)
                return;

            using (var fileS = new FileStream(_mFilePath, FileMode.Append, FileAccess.Write, FileShare.Read))
            {
                using (var strW = new StreamWriter(fileS) { AutoFlush = true })
                {
                    strW.Write(_mTxtToWrite.ToString());
                    _mMsgCount = 0;
                    // The buffer and counter are reset together, so the same text is never written
                    // twice.
                    _mTxtToWrite = new StringBuilder(_msgstackcount * MsgAverageLength);

                    _mIsOpen = false;
                }
            }
        }

        /// <summary>
        /// Any exception while checking, copying or creating the file makes it return false.
        /// Otherwise it returns true.
        /// </summary>
        internal bool Open(string logFilePath)
        {
            _mFilePath = logFilePath;

            try
            {
                if (_mAppendMode)
                {
                    if (File.Exists(_mFilePath))
                    {
                        // Set before the WriteLine calls below, so they can flush if the threshold
                        // is reached.
                        _mIsOpen = true;

                        FileInfo fileInfo = new FileInfo(_mFilePath);

                        // Manage max file size
                        double sizeMb = fileInfo.Length / (double)(1024 * 1024);
                        // For example, a 30 Mb file with a 25 Mb limit is copied over any old .bak
                        // and then emptied. A file of exactly 26,214,400 bytes is 25.0 Mb, which
                        // is not over the limit, so it is kept.
                        if (sizeMb > _mMaxFileSize)
                        {
                            try
                            {
                                // A failed copy is ignored, and the file is still emptied.
                                fileInfo.CopyTo(_mFilePath + ".bak", true);
                            }
                            catch { }
                            // Re-create the file to restart it empty
                            using (var fileS = new FileStream(_mFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                            {
                                _mIsOpen = true;
                            }
                        }
                        // Two blank lines separate this session from earlier content. They go
                        // through the untagged, untimestamped path and normally stay buffered.
                        WriteLine("");
                        WriteLine("");
                    }
                    else
                    {
                        // FileMode.Create makes an empty file. The stream is closed at once,
                        // because only its creation matters here.
                        using (var fileS = new FileStream(_mFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                        {
                            _mIsOpen = true;
                        }
                    }
                }
                else
                {
                    // Outside append mode, any existing content is discarded.
                    using (var fileS = new FileStream(_mFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    {
                        _mIsOpen = true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }

        #endregion

        #region Writing methods

        /// <summary>
        /// LogStatus.None gives an empty tag and no timestamp, so msg is written unchanged.
        /// </summary>
        protected void WriteLine(string msg)
        {
            // No tag/timestamp
            WriteLine(LogStatus.None, msg, false);
        }

        /// <summary>
        /// Lines end with "\n", not Environment.NewLine.
        /// </summary>
        protected void WriteLine(string msg, bool force)
        {
            // No tag/timestamp
            _mTxtToWrite.AppendFormat("{0}\n", msg);
            _mMsgCount++;

            if (force || (_mMsgCount >= _msgstackcount))
            {
                // When not open, the buffer and counter are left intact, so the text is written by
                // a later flush.
                if (!_mIsOpen)
                    return;
                try
                {
                    using (var fileA = new FileStream(_mFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    {
                        using (StreamWriter strW = new StreamWriter(fileA) { AutoFlush = true })
                        {
                            strW.Write(_mTxtToWrite.ToString());
                        }
                    }
                    // Reset only after a successful write. If the write throws, the error is
                    // swallowed and the same text is retried on the next flush.
                    _mMsgCount = 0;
                    _mTxtToWrite = new StringBuilder(_msgstackcount * MsgAverageLength);
                }
                catch (Exception) { }
            }

        }

        /// <summary>
        /// The tags are formats such as "INFORMATION : {0}"; a tag with no placeholder is a prefix.
        /// </summary>
        private static string Tagged(string tag, string text)
        {
            // For example, tag "INFORMATION : {0}" with text "x" gives "INFORMATION : x", and tag
            // "WARN " gives "WARN x".
            return tag.Contains("{0}") ? string.Format(tag, text) : tag + text;
        }

        /// <summary>
        /// Statuses not listed in the switch, such as None, keep an empty tag.
        /// </summary>
        internal void WriteLine(LogStatus status, string msg, bool force = false)
        {
            var tagSt = string.Empty;
            switch (status)
            {
                case LogStatus.Information:
                    tagSt = Resources.Information;
                    break;

                case LogStatus.Warning:
                    tagSt = Resources.Warning;
                    break;

                case LogStatus.Error:
                    tagSt = Resources.Error;
                    break;
                case LogStatus.InternalError:
                    tagSt = Resources.InternalError;
                    break;
                case LogStatus.Javascript:
                    tagSt = Resources.Javascript;
                    break;
                case LogStatus.Benchmark:
                    tagSt = Resources.Benchmark;
                    break;
                case LogStatus.Metrics:
                    tagSt = Resources.MetricsLog;
                    break;

                // Debug lines are dropped before buffering, even when force is true.
                case LogStatus.Debug:
                    return;
            }

            // None and Benchmark never get a timestamp, even when timestamps are enabled.
            if (_mUseTimestamp && !(status == LogStatus.None || status == LogStatus.Benchmark))
            {
                // With timestamp
                var timestamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:fff");
                // The timestamp goes inside the tag, in month/day/year
                // hour:minute:second:millisecond form, followed by " - " and the message.
                var log_line = Tagged(tagSt, string.Format("{0} - {1}", timestamp, msg));
                WriteLine(log_line, force);
                return;
            }

            // No timestamp (but with tag) :
            {
                var log_line = Tagged(tagSt, msg);
                WriteLine(log_line, force);
            }

        }


        #endregion

    }
}
