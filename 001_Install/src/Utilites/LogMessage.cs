/*
 * Appends timestamped lines to a per-year text file under the roaming application data folder, in
 * a folder named for the company, the product and "InstallLog". Writes from any thread are
 * serialized by one static lock. Any I/O error is swallowed, so logging never interrupts the
 * caller, and WriteAsync only moves the same work onto the thread pool.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Install.Utilites
{
    /// <summary>
    /// log日志记录
    /// </summary>
    class LogMessage
    {
        private static LogMessage _instance = null;
        private static object _lockInit = new object();
        /// <summary>
        /// Guards file appends so concurrent writers don't interleave or collide on the file.
        /// </summary>
        private static object _lockWrite = new object();
        private string logPath = null;
        private LogMessage()
        {
        }
        public static LogMessage Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new LogMessage();
                        }
                    }
                }
                return _instance;
            }
        }


        public async static Task WriteAsync(string message)
        {
            await Task.Run(() =>
            {
                Write(message);
            });
        }

        /// <summary>
        /// 写本地日志
        /// </summary>
        /// <param name="msg">消息</param>
        public static void Write(string msg)
        {
            // Runs outside the write lock on every call, so the folder is recreated if it was
            // deleted.
            Instance.CheckLogPath();
            lock (_lockWrite)
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(Instance.logPath))
                    {
                        // Each line is the local time as year-month-day hour:minute:second, then a
                        // colon and the message.
                        sw.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss}: {1}", DateTime.Now, msg));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 检查日志路径
        /// </summary>
        private void CheckLogPath()
        {
            try
            {
                string folderPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    SoftwareConfig.Company,
                    SoftwareConfig.SoftwareName,
                    "InstallLog");
                Directory.CreateDirectory(folderPath);
                // The file name is fixed after the first success, so a process running across a
                // year change keeps writing to the earlier year's file.
                if (!string.IsNullOrEmpty(logPath))
                {
                    return;
                }

                // If anything above throws, logPath stays null and the append in Write fails
                // silently.
                logPath = System.IO.Path.Combine(folderPath, string.Format("log-{0:yyyy}.txt", DateTime.Now));
            }
            catch (Exception)
            {
            }
        }
    }
}
