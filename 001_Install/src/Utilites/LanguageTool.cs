/*
 * Chooses the UI language from the current thread's UI culture or an explicit override, then swaps
 * the matching text and image resource dictionaries into the application's resources. The chosen
 * code is kept in Language, which other code reads, for example to pick a download address. The
 * static getters look keys up across the application's resources, so what they return depends on
 * which dictionaries LoadResource last merged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using Install.Utilites.Tracing;

namespace Install.Utilites
{
    /// <summary>
    /// 文字翻译工具类
    /// </summary>
    class LanguageTool
    {
        private static LanguageTool _instance = null;
        private static object _lockInit = new object();

        /// <summary>
        /// Short code set by LoadResource, such as "en", "ja", "br" or "tc"; null until
        /// LoadResource has run.
        /// </summary>
        public static string Language
        {
            get;
            private set;
        }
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

        /// <summary>
        /// 加载资源
        /// </summary>
        public void LoadResource(string lan = "")
        {
            // Maps the culture name by substring, and the first match wins. "fr-CA" becomes "fr",
            // "pt-BR" becomes "br", "zh-TW" becomes "tc" and "zh-CN" becomes "zh". A neutral name
            // with no hyphen, such as "fr", matches nothing and ends as "en".
            string text = "en";
            CultureInfo cu = Thread.CurrentThread.CurrentUICulture;
            string info = cu.Name.ToLower();
            if (cu != null)
            {
                if (info.Contains("fr-"))
                {
                    text = "fr";
                }
                else if (info.Contains("es-"))
                {
                    text = "es";
                }
                else if (info.Contains("de-"))
                {
                    text = "de";
                }
                else if (info.Contains("ar-"))
                {
                    text = "ar";
                }
                else if (info.Contains("ja-"))
                {
                    text = "ja";
                }
                else if (info.Contains("it-"))
                {
                    text = "it";
                }
                else if (info.Contains("pt-"))
                {
                    text = "br";
                }
                else if (info.Contains("zh-") && !info.Contains("-cn"))
                {
                    text = "tc";
                }
                else if (info.Contains("zh-"))
                {
                    text = "zh";
                }
                else
                {
                    text = "en";
                }
            }
            // The detected system language is kept separately, so tracing reports the system's
            // language even when lan overrides the UI language.
            var systemLanguage = text;
            if (!string.IsNullOrEmpty(lan))
            {
                text = lan;
            }
            Language = text;
            // Maps the short code to a full culture tag for tracing. "ar" has no case here and is
            // reported as "en-US".
            switch (systemLanguage)
            {
                case "tc":
                    TracingUserAction.Instance.CurrentLanguage = "zh-TW";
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
                case "br":
                    TracingUserAction.Instance.CurrentLanguage = "pt-PT";
                    break;
                case "zh":
                    TracingUserAction.Instance.CurrentLanguage = "zh-CN";
                    break;
                default:
                    TracingUserAction.Instance.CurrentLanguage = "en-US";
                    break;
            }
            ResourceDictionary language = new ResourceDictionary();
            try
            {
                // Setting Source loads the XAML; if that throws, the English dictionary is used
                // instead.
                language.Source = new Uri("/Resource/Language/Language." + text + ".xaml", UriKind.Relative);
            }
            catch (Exception)
            {
                language.Source = new Uri("/Resource/Language/Language.en.xaml", UriKind.Relative);
            }
            ResourceDictionary rd = Application.Current.Resources;
            ResourceDictionary oldDic = null;
            // The last merged dictionary whose source path matches is taken as the current
            // language dictionary.
            foreach (var item in rd.MergedDictionaries)
            {
                if (item.Source.ToString().Contains("/Resource/Language/Language."))
                {
                    oldDic = item;
                }
            }
            // The new dictionary only replaces an existing one; if none was merged before, the
            // application's resources are left unchanged.
            if (oldDic != null)
            {
                rd.MergedDictionaries.Remove(oldDic);
                rd.MergedDictionaries.Add(language);
            }
            SetImageLang(text);
        }

        /// <summary>
        /// Performs the same swap as for text, for the per-language image theme dictionary, with
        /// the same English fallback and replace-only rule.
        /// </summary>
        private void SetImageLang(string language)
        {
            ResourceDictionary imageDic = new ResourceDictionary();
            try
            {
                imageDic.Source = new Uri("/Resource/Style/Theme.Image." + language + ".xaml", UriKind.Relative);

            }
            catch (Exception)
            {
                imageDic.Source = new Uri("/Resource/Style/Theme.Image.en.xaml", UriKind.Relative);
            }
            ResourceDictionary rd = Application.Current.Resources;
            ResourceDictionary oldDic = null;
            foreach (var item in rd.MergedDictionaries)
            {
                if (item.Source.ToString().Contains("/Resource/Style/Theme.Image."))
                {
                    oldDic = item;
                }
            }
            if (oldDic != null)
            {
                rd.MergedDictionaries.Remove(oldDic);
                rd.MergedDictionaries.Add(imageDic);
            }
        }

        /// <summary>
        /// 获取资源文字
        /// </summary>
        /// <param name="key">文字key</param>
        public static string GetResourceString(string key)
        {
            // Null for an empty key or when no resource is found.
            return GetResourceObject(key)?.ToString();
        }

        /// <summary>
        /// 获取资源图片
        /// </summary>
        /// <param name="key">图片key</param>
        /// <returns></returns>
        public static ImageSource GetResourceImage(string key)
        {
            // Null when the resource is missing or isn't an ImageSource.
            return GetResourceObject(key) as ImageSource;
        }

        /// <summary>
        /// 获取资源畫刷
        /// </summary>
        /// <param name="key">畫刷key</param>
        /// <returns></returns>
        public static Brush GetResourceBrush(string key)
        {
            return GetResourceObject(key) as Brush;
        }

        /// <summary>
        /// 获取资源对象
        /// </summary>
        /// <param name="key">资源key</param>
        /// <returns></returns>
        public static object GetResourceObject(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            // TryFindResource searches the application's resources, including merged dictionaries,
            // and returns null instead of throwing when the key is absent.
            return Application.Current.TryFindResource(key);
        }
    }
}
