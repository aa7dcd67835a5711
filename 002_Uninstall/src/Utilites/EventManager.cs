/*
 * Lazily creates one shared publisher of an image-change event. OnChangeQuestionImage raises that
 * event with an image key, a button type and a URL key. When nothing has subscribed, the call does
 * nothing.
 */
using System;
using System.Collections.Concurrent;

namespace Uninstall.Utilites
{
    public class EventManager
    {
        private static EventManager _instance;
        private EventManager()
        {
        }
        public event Action<string, ButtonType, string> EventChangeImageSource;
        public static EventManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new EventManager();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Callers may pass just the image key, in which case the type is None and the URL key is
        /// empty.
        /// </summary>
        public static void OnChangeQuestionImage(string imgKey, ButtonType type = ButtonType.None, string urlKey = "" )
        {
            Instance.EventChangeImageSource?.Invoke(imgKey, type, urlKey);
        }
        static object _lockInit = new object();
    }
}
