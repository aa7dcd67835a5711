using System;
using System.IO;
using System.Threading.Tasks;

namespace Install.Utilites
{
    internal class LogMessage
    {
        static object _lockInit = new object();
        static LogMessage _instance;
        string logPath;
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
            string msg = message;
            await Task.Run(() =>
            {
                Write(msg);
            });

        }
        static object _lockWrite = new object();
        public static void Write(string msg)
        {
            Instance.CheckLogPath();

            lock (_lockWrite)
            {
                try
                {
                    StreamWriter sw = File.AppendText(Instance.logPath);
                    sw.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss}: {1}", DateTime.Now, msg));
                    sw.Close();
                }
                catch (Exception) { }
            }
        }

        private void CheckLogPath()
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Callerix", "FocuSee", "InstallLog");
                Directory.CreateDirectory(folder);
                if (!string.IsNullOrEmpty(logPath))
                    return;

                logPath = Path.Combine(folder, string.Format("log-{0:yyyy}.txt", DateTime.Now));
            }
            catch (Exception) { }
        }


    }
}
