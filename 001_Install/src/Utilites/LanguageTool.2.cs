using Install.Utilites.Tracing;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Install.Utilites
{
    internal class LanguageTool
    {
        static object _lockInit = new object();
        static LanguageTool _instance;

        public static string Language { get; private set; }

        private LanguageTool() { }
        public static LanguageTool Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new LanguageTool();
                        }
                    }
                }
                return _instance;
            }
        }

        public void LoadResource(string lan = "")
        {
            string strLan = "en";
            var ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            string strCulture = ci.Name.ToLower();
            if (ci != null)
            {
                if (strCulture.Contains("fr-"))
                    strLan = "fr";
                else if (strCulture.Contains("es-"))
                    strLan = "es";
                else if (strCulture.Contains("de-"))
                    strLan = "de";
                else if (strCulture.Contains("ar-"))
                    strLan = "ar";
                else if (strCulture.Contains("ja-"))
                    strLan = "ja";
                else if (strCulture.Contains("it-"))
                    strLan = "it";
                else if (strCulture.Contains("pt-"))
                    strLan = "br";
            }
            if (!string.IsNullOrEmpty(lan))
            {
                strLan = lan;
            }
            Language = strLan;

            switch (strLan)
            {
                case "ar":
                    TracingUserAction.Instance.CurrentLanguage = "ar-AR";
                    break;
                case "de":
                    TracingUserAction.Instance.CurrentLanguage = "de-DE";
                    break;
                case "es":
                    TracingUserAction.Instance.CurrentLanguage = "es-MX";
                    break;
                case "fr":
                    TracingUserAction.Instance.CurrentLanguage = "fr-FR";
                    break;
                case "ja":
                    TracingUserAction.Instance.CurrentLanguage = "ja-JP";
                    break;
                case "it":
                    TracingUserAction.Instance.CurrentLanguage = "it-IT";
                    break;
                case "pt":
                    TracingUserAction.Instance.CurrentLanguage = "pt-PT";
                    break;
                default:
                    TracingUserAction.Instance.CurrentLanguage = "en-US";
                    break;
            }

            ResourceDictionary languageDict = new ResourceDictionary();
            try
            {
                languageDict.Source = new Uri("/Resource/Language/Language." + strLan + ".xaml", UriKind.Relative);
            }
            catch (Exception)
            {
                languageDict.Source = new Uri("/Resource/Language/Language.en.xaml", UriKind.Relative);
            }
            ResourceDictionary curLangDict = Application.Current.Resources;
            ResourceDictionary dictNeedRemove = null;
            foreach (ResourceDictionary dict in curLangDict.MergedDictionaries)
            {
                if (dict.Source.ToString().Contains("/Resource/Language/Language."))
                {
                    dictNeedRemove = dict;
                }
            }
            if (dictNeedRemove != null)
            {
                curLangDict.MergedDictionaries.Remove(dictNeedRemove);
                curLangDict.MergedDictionaries.Add(languageDict);
            }
        }

        /// <summary>
        /// 根据Key返回字符串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetResourceString(string key)
        {
            return GetResourceObject(key)?.ToString();
        }
        /// <summary>
        /// 根据Key返回ImageSource
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static ImageSource GetResourceImage(string key)
        {
            return GetResourceObject(key) as ImageSource;
        }
        /// <summary>
        /// 根据Key返回Brush
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Brush GetResourceBrush(string key)
        {
            return GetResourceObject(key) as Brush;
        }
        /// <summary>
        /// 根据Key返回对象(不知道是什么类型时请用这个，其它几个方法都是调用这个方法做的转换)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetResourceObject(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            return Application.Current.TryFindResource(key);
        }
    }
}
