using System;

namespace Install.Utilites
{
    internal class EventManager
    {
        static object _lockInit = new object();
        static EventManager _instance;
        private EventManager() { }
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

        public event Action<string, int, string> EventChangeImageSource;
        public static void OnChangeQuestionImage(string imgKey, int showButtonType = -1, string urlKey = "")
        {
            Instance.EventChangeImageSource?.Invoke(imgKey, showButtonType, urlKey);
        }

        /// <summary>
        /// 窗口关闭时抛出的事件
        /// </summary>
        public event Func<bool> EventWindowClosing;
        public static bool OnWindowClosing()
        {
            return Instance.EventWindowClosing?.Invoke() ?? false;
        }
    }
}
