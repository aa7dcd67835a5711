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
        private string _tempPath = "";
        const string zipName = "talkeze-64.7z";
        private bool isSkip = false;

        public void StopDownload()
        {
            isSkip = true;
        }

        /// <summary>
        /// Lấy config url tải theo language hiện tại của windows
        /// </summary>
        /// <returns></returns>
        public string DownLoadURL()
        {
            string strURL = "";
            string strBit = System.Environment.Is64BitOperatingSystem ? "win64" : "win32";
            string strLanguage = LanguageTool.Language;
            if (_tempPath == "")
                DownloadConfig(this.defaultConfigUrl, "Callerix", "Update", "Config.Plist");
            if (File.Exists(_tempPath))
            {
                var dictconfig = PlistReadWrite.readPlist(_tempPath) as Dictionary<string, Object>;
                Object LanguageDict = new Object();
                switch (strLanguage)
                {
                    case "ar": dictconfig.TryGetValue("ar", out LanguageDict); break;
                    case "br": dictconfig.TryGetValue("br", out LanguageDict); break;
                    case "de": dictconfig.TryGetValue("de", out LanguageDict); break;
                    case "en": dictconfig.TryGetValue("en", out LanguageDict); break;
                    case "es": dictconfig.TryGetValue("es", out LanguageDict); break;
                    case "fr": dictconfig.TryGetValue("fr", out LanguageDict); break;
                    case "it": dictconfig.TryGetValue("it", out LanguageDict); break;
                    case "jp":
                    case "ja": dictconfig.TryGetValue("jp", out LanguageDict); break;
                    default: dictconfig.TryGetValue("en", out LanguageDict); break;
                }
                Object dicValue = null;
                (LanguageDict as Dictionary<string, Object>)?.TryGetValue(strBit, out dicValue);

                if (dicValue is string && dicValue != null)
                    strURL = dicValue as string;
                File.Delete(_tempPath);
                _tempPath = "";
            }
            return strURL;
        }

        /// <summary>
        /// 下载配置文件
        /// </summary>
        /// <returns></returns>
        public bool DownloadConfig(string url, string arg1, string arg2, string arg3)
        {
            isSkip = false;
            bool res = false;
            long length = 0;

            var path = Path.Combine(Path.GetTempPath(), arg1, arg2);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var savePath = Path.Combine(path, arg3);
            var fs = new FileStream(savePath, FileMode.Create);
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                if (length > 0)
                {
                    req.AddRange((int)length);
                }

                if (isSkip)
                    return false;
                var strem = req.GetResponse().GetResponseStream();
                var bff = new byte[1024];
                int i_bff = strem.Read(bff, 0, bff.Length);
                while (i_bff > 0)
                {
                    if (isSkip)
                        break;

                    fs.Write(bff, 0, i_bff);
                    i_bff = strem.Read(bff, 0, bff.Length);
                }
                fs.Close();
                strem.Close();
                res = true;
            }
            catch (Exception)
            {
                fs.Close();
                res = false;
            }
            if (res)
                _tempPath = savePath;
            return res;
        }


        /// <summary>
        /// 下载文件
        /// </summary> 
        /// <returns>已下载文件大小</returns>
        public bool DownloadFile(string url, string savePath, Action<double, long, double, string> progressEvent)
        {
            isSkip = false;
            long length = 0;
            double totalDone1 = 0;
            var req = (HttpWebRequest)WebRequest.Create(url);

            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException)
            {
                response = null;
            }
            long total2 = 0;
            if (response != null && response.ContentLength > 0)
                total2 = response.ContentLength;
            else
                total2 = 209715200;//default 200m

            if (length > 0)
            {
                req.AddRange((int)length);
            }

            if (isSkip)
                return false;

            var fs = new FileStream(savePath, FileMode.Create);

            var strem = req.GetResponse().GetResponseStream();
            var bff = new byte[1024];
            int i_bff = strem.Read(bff, 0, bff.Length);
            double newProgress;

            while (i_bff > 0)
            {
                if (isSkip)
                    break;

                totalDone1 += i_bff;
                if (totalDone1 >= total2)
                    newProgress = 1.0;
                else
                    newProgress = Math.Round(totalDone1 / total2, 4);
                progressEvent?.Invoke(newProgress * 100, 0, 0, "");
                fs.Write(bff, 0, i_bff);
                i_bff = strem.Read(bff, 0, bff.Length);
            }
            while (totalDone1 < total2)
            {
                if (isSkip)
                    break;

                totalDone1 += 1024;
                Thread.Sleep(new Random().Next(0, 30));
                newProgress = Math.Round(totalDone1 / total2, 4);
                progressEvent?.Invoke(newProgress * 100, 0, 0, "");
            }
            fs.Close();
            strem.Close();
            return true;
        }

        private long GetLength(string url)
        {
            try
            {
                return WebRequest.Create(url).GetResponse().ContentLength;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceInformation("get length from <" + url + "> failed: " + ex.Message);
                return 0;
            }
        }

        private string defaultConfigUrl = "??????";
        private string defaultUrl_en = "https://dl.vendor.example/talkeze-64.7z";
        private string defaultUrl_de = "https://dlde.vendor.example/talkeze-64.7z";
        private string defaultUrl_jp = "https://dljp.vendor.example/talkeze-64.7z";
        private List<string> _7zSizeUrl = new List<string> {
            "https://dl.vendor.example/anymiro.7z",
            "https://dlde.vendor.example/anymiro.7z",
            "https://dljp.vendor.example/anymiro.7z"
        };
    }
}
