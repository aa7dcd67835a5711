/*
 * Fetches a remote plist configuration to find the package download address for the current
 * language and OS bitness. It also downloads files to disk in 1 KB chunks while reporting progress
 * as a percentage. DownloadConfig saves the config in a temp folder and records its path in
 * _tempPath; DownLoadURL reads that file and then clears the path, so each address lookup
 * downloads the config again. A shared isSkip flag lets StopDownload, called from another thread,
 * stop whichever transfer is running, and both download methods reset it when they start.
 */
using Install.Utilites.Plist;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Install.Utilites
{
    public class DownloadManager
    {
        private const string zipName = "talkeze-64.7z";
        /// <summary>
        /// Set by StopDownload and polled in the read loops. Every download method clears it on
        /// entry, so a stop requested before a download begins has no effect.
        /// </summary>
        private bool isSkip;
        /// <summary>
        /// Path of the last successfully downloaded config file; empty means no config is waiting
        /// to be read.
        /// </summary>
        private string _tempPath = "";
        private string defaultConfigUrl = "https://store-config.calrivio.com/talkeze/talkeze-setup-config.plist";
        private string defaultUrl_en = "https://dl.downloads.example/talkeze-64.7z";  //默认的是国外的
        private string defaultUrl_de = "https://dlde.downloads.example/talkeze-64.7z";
        private string defaultUrl_jp = "https://dljp.downloads.example/talkeze-64.7z";
        private List<string> _7zSizeUrl = new List<string> {
            "https://dl.downloads.example/anymiro.7z",
            "https://dlde.downloads.example/anymiro.7z",
            "https://dljp.downloads.example/anymiro.7z",
        };

        public void StopDownload()
        {
            this.isSkip = true;
        }

        /// <summary>
        /// Returns the download address for this OS and UI language, or an empty string if the
        /// config can't be fetched or has no matching entry. The plist is a dictionary keyed by
        /// language, and each entry is a dictionary keyed by "win32" or "win64". For example, on
        /// 64-bit Windows with Language "ja" it reads dic["jp"]["win64"].
        /// </summary>
        public string DownLoadURL()
        {
            string msg = "";

            string os = "win32";
            if (Environment.Is64BitOperatingSystem)
            {
                os = "win64";
            }
            string language = LanguageTool.Language;
            // Downloads only when no config is pending. A failed download leaves _tempPath empty,
            // so File.Exists below is false and "" is returned.
            if (_tempPath == "")
            {
                DownloadConfig(defaultConfigUrl, SoftwareConfig.Company, "Update", "Config.Plist");
            }
            if (File.Exists(_tempPath))
            {
                var dic = PlistReadWrite.readPlist(_tempPath) as Dictionary<string, object>;

                object languageObj = new object();
                // Both "jp" and "ja" map to the "jp" key; any other code, including "tc" and "zh",
                // falls back to "en".
                switch (language)
                {
                    case "ar":
                        dic.TryGetValue("ar", out languageObj);
                        break;
                    case "br":
                        dic.TryGetValue("br", out languageObj);
                        break;
                    case "de":
                        dic.TryGetValue("de", out languageObj);
                        break;
                    case "en":
                        dic.TryGetValue("en", out languageObj);
                        break;
                    case "es":
                        dic.TryGetValue("es", out languageObj);
                        break;
                    case "fr":
                        dic.TryGetValue("fr", out languageObj);
                        break;
                    case "it":
                        dic.TryGetValue("it", out languageObj);
                        break;
                    case "jp":
                    case "ja":
                        dic.TryGetValue("jp", out languageObj);
                        break;
                    default:
                        dic.TryGetValue("en", out languageObj);
                        break;
                }
                // If the language entry is missing or isn't a dictionary, or the value isn't a
                // string, msg stays empty.
                object obj = null;
                (languageObj as Dictionary<string, object>)?.TryGetValue(os, out obj);
                if (obj is string)
                {
                    msg = obj as string;
                }
                // The file is removed and the path cleared after every read, so the next call
                // fetches a fresh config.
                File.Delete(_tempPath);
                _tempPath = "";
            }
            return msg;
        }

        /// <summary>
        /// Saves url to %TEMP%\companyFolder\subFolder\fileName, creating the folders as needed and
        /// overwriting any existing file. Returns true only if the whole stream was read with no
        /// stop request and no exception; only then is the path kept for DownLoadURL.
        /// </summary>
        public bool DownloadConfig(string url, string companyFolder, string subFolder, string fileName)
        {
            isSkip = false;
            bool result = false;
            long length = 0;
            string tempPath = Path.Combine(Path.GetTempPath(), companyFolder, subFolder);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            tempPath = Path.Combine(tempPath, fileName);
            FileStream fs = new FileStream(tempPath, FileMode.Create);
            Stream myStream = null;
            try
            {
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);

                //继上次下载的地方继续下载
                if (length > 0)
                {
                    myRequest.AddRange((int)length);
                }
                // A stop can only be seen here if another thread requested it between the reset
                // above and this check.
                if (isSkip)
                {
                    return false;
                }
                myStream = myRequest.GetResponse().GetResponseStream();

                //定义一个Byte类型的数组用于读取下载的数据，每次读取1k
                byte[] btArray = new byte[1024];

                int contentSize = myStream.Read(btArray, 0, btArray.Length);

                while (contentSize > 0)
                {
                    //检测是否下载暂停
                    if (isSkip)
                    {
                        break;
                    }
                    //写入本地文件
                    fs.Write(btArray, 0, contentSize);
                    //继续读取下载数据
                    contentSize = myStream.Read(btArray, 0, btArray.Length);
                }
                fs.Close();
                myStream.Close();
                // A stop during the loop leaves a partial file and makes the result false.
                result = !isSkip;
            }
            catch (Exception ex)
            {
                // Any failure, including a failed request, closes the file and reports false; the
                // partial file stays on disk.
                fs.Close();
                myStream?.Close();
                result = false;
            }
            if (result)
            {
                _tempPath = tempPath;
            }
            return result;
        }
        /// <summary>
        /// 下载文件。
        /// </summary>
        /// <param name="url">下载地址。</param>
        /// <param name="savePath">保存地址。</param>
        /// <param name="progressEvent">文件已下载量。</param>
        /// <returns></returns>
        public bool DownloadFile(string url, string savePath, Action<double, long, double, string> progressEvent)
        {
            // Downloads url to savePath and reports progress as a percentage with four-decimal
            // precision through progressEvent's first argument; the other three arguments are
            // always 0, 0 and "". Returns false only when stopped.
            isSkip = false;
            long length = 0; //续传的起始位置
            double downloadedSize = 0;   //是已经下载的文件的大小

            //设置远程访问文件的连接，请求打开
            HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse response = null;
            try
            {
                // This response is used just to read the total size; a WebException leaves it
                // null.
                response = (HttpWebResponse)myRequest.GetResponse();
            }
            catch (System.Net.WebException)
            {
                //The underlying connection was closed
                response = null;
            }
            long totalLength = 0;
            if (response != null && response.ContentLength > 0)
            {
                totalLength = response.ContentLength;
            }
            else
            {
                // When the length is unknown, the total is taken as 200 MiB (209,715,200 bytes)
                // and progress is measured against that.
                totalLength = 200 * 1024 * 1024;
            }
            //继上次下载的地方继续下载
            if (length > 0)
            {
                myRequest.AddRange((int)length);
            }
            if (isSkip)
            {
                return false;
            }
            //以length开始读取远程文件
            using (FileStream localFile = new FileStream(savePath, FileMode.Create))
            using (Stream myStream = myRequest.GetResponse().GetResponseStream())
            {
                //定义一个Byte类型的数组用于读取下载的数据，每次读取1k
                byte[] btArray = new byte[1024];

                int contentSize = myStream.Read(btArray, 0, btArray.Length);

                while (contentSize > 0)
                {
                    //检测是否下载暂停
                    if (isSkip)
                    {
                        break;
                    }
                    downloadedSize += contentSize;
                    double progress;
                    // Progress is capped at 1 once the received count reaches the total, which can
                    // happen early when the fallback total is smaller than the real file.
                    if (downloadedSize >= totalLength)
                    {
                        progress = 1;
                    }
                    else
                    {
                        // For example, 52,428,800 bytes against the 209,715,200 fallback gives
                        // 0.25, reported as 25.
                        progress = Math.Round(downloadedSize / totalLength, 4);
                    }
                    if (progressEvent != null)
                    {
                        progressEvent(progress * 100, 0, 0, "");
                    }

                    //写入本地文件
                    localFile.Write(btArray, 0, contentSize);

                    //继续读取下载数据
                    contentSize = myStream.Read(btArray, 0, btArray.Length);
                }

                // After the stream ends, progress keeps rising in 1024-byte steps with pauses of
                // up to 30 ms until it reaches the total, so the caller sees it end at 100 unless
                // stopped. With the 200 MiB fallback and a 50 MiB file, this covers the remaining
                // 150 MiB in 153,600 steps.
                while (downloadedSize < totalLength)
                {
                    //检测是否下载暂停
                    if (isSkip)
                    {
                        break;
                    }
                    downloadedSize += 1024;
                    Thread.Sleep(new Random().Next(0, 30));
                    double progress = Math.Round(downloadedSize / totalLength, 4);

                    if (progressEvent != null)
                    {
                        progressEvent(progress * 100, 0, 0, "");
                    }
                }
            }
            // Errors while opening the stream or reading and writing are not caught here and reach
            // the caller as exceptions.
            return !isSkip;
        }

        /// <summary>
        /// Asks the server for the content length of url; any failure is traced and yields 0.
        /// </summary>
        private long GetLength(string url)
        {
            try
            {
                var http = WebRequest.Create(url);
                var length = http.GetResponse().ContentLength;
                return length;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceInformation("get length from <" + url + "> failed: " + ex.Message);
                return 0;
            }
        }
    }
}
