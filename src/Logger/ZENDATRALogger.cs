/*
 * Appends timestamped debug messages to one text file under App_Data, but only on instances
 * created with showDebugInfo set. All instances share a static path and a static one-slot
 * semaphore, so appending, clearing and reading never overlap within the process. Before an
 * append, a file over 10 MB is deleted, and every I/O failure is swallowed.
 */
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Migrations;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Logger
{
    public class ZENDATRALogger
    {
        /// <summary>
        /// A count of one makes this a process-wide mutex for the log file, shared by every
        /// instance.
        /// </summary>
        private static readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private const long MaxLogFileLength = 1024 * 1024 * 10;//10M
        /// <summary>
        /// Filled on first use and reused afterwards, so the path is fixed for the life of the
        /// process.
        /// </summary>
        private static string _logPath = null;
        private readonly bool _showDebugInfo = false;
        public ZENDATRALogger(bool showDebugInfo = false) => _showDebugInfo = showDebugInfo;

        private static string GetPath()
        {
            if (_logPath == null)
            {
                // Spaces become underscores, so a system name of "Content Manager" gives
                // Content_Manager_log.txt; an empty name falls back to a fixed name.
                var fileName = PluginLog.SystemName.Replace(" ", "_");
                if (fileName.Length == 0)
                    fileName = "melvevo_log";
                _logPath = EngineContext.Current.Resolve<INopFileProvider>().MapPath("~/App_Data/" + fileName + "_log.txt");
            }
            return _logPath;
        }

        public async Task LogMessageAsync(string message)
        {
            try
            {
                if (_showDebugInfo)
                {
                    // Puts a line with the local time, down to ten-thousandths of a second, and a
                    // separator above the message.
                    message = string.Format("{0}*******{1}{2}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff"), Environment.NewLine, message);
                    await _writeLock.WaitAsync();
                    try
                    {
                        var logFile = new FileInfo(GetPath());
                        // The size check runs before the write, so the file can pass 10 MB by one
                        // message; the old content is deleted, not kept.
                        if (logFile.Exists && logFile.Length > MaxLogFileLength)
                            logFile.Delete();
                        // FileShare.Read lets others open the file for reading while this append
                        // is in progress.
                        using (var fs = new FileStream(logFile.FullName, FileMode.Append, FileAccess.Write, FileShare.Read))
                        using (var sw = new StreamWriter(fs))
                        {
                            await sw.WriteLineAsync(message);
                        }
                    }
                    finally
                    {
                        _writeLock.Release();
                    }
                }

            }
            catch
            {
            }
        }

        public void ClearLogFile()
        {
            // Waits synchronously, so the calling thread blocks until any pending write or read
            // releases the lock.
            _writeLock.Wait();
            try
            {
                var logFile = new FileInfo(GetPath());
                if (logFile.Exists)
                    logFile.Delete();
            }
            catch { }
            finally { _writeLock.Release(); }
        }

        public string GetLogFilePath() => GetPath();

        public async Task<byte[]> ReadAllBytesAsync()
        {
            await _writeLock.WaitAsync();
            try
            {
                var path = GetPath();
                if (File.Exists(path))
                    return await File.ReadAllBytesAsync(path);
            }
            catch { }
            finally { _writeLock.Release(); }
            // Returns null, not an empty array, when the file is missing or reading fails, so
            // callers must check for null.
            return null;
        }


    }
}
