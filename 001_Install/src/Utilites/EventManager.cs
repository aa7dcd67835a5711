/*
 * Routes two UI notifications through one lazily created instance. One is a request to change the
 * shown image, with an optional button mode and link key; the other is a query made when a window
 * wants to close. Senders call the static raisers, and listeners subscribe to the events on
 * Instance.
 */
using System;

namespace Install.Utilites
{
    /// <summary>
    /// 界面单例
    /// </summary>
    class EventManager
    {
        private EventManager() { }

        private static EventManager _instance = null;
        private static object _lockInit = new object();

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
        /// 切换图片事件
        /// </summary>
        public event Action<string, int, string> EventChangeImageSource;

        /// <summary>
        /// 询问窗口关闭事件
        /// </summary>
        public event Func<bool> EventWindowClosing;

        /// <summary>
        /// Does nothing when no handler is subscribed. -1 and "" are passed when the caller gives
        /// no button type or link key.
        /// </summary>
        public static void OnChangeQuestionImage(string imgKey,int showButtonType = -1, string urlKey = "")
        {
            Instance.EventChangeImageSource?.Invoke(imgKey, showButtonType, urlKey);
        }


        /// <summary>
        /// Returns false when nobody is subscribed; with several handlers, the last one's return
        /// value is used.
        /// </summary>
        public static bool OnWindowClosing()
        {
            return Instance.EventWindowClosing?.Invoke() ?? false;
        }

    }
}
