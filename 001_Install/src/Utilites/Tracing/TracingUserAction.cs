using Install.Utilites.Tracing.Enum;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Install.Utilites.Tracing
{
    /// <summary>
    /// Reports a user's step as an analytics event.
    /// </summary>
    class TracingUserAction
    {
        private static TracingUserAction _instance;
        private static object _lockInit = new object();

        private TracingUserAction() { }

        public static TracingUserAction Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new TracingUserAction();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Culture sent with each event, set by LanguageTool.LoadResource.
        /// </summary>
        public string CurrentLanguage { get; set; } = "en-US";

        /// <summary>
        /// Sends the event in the background; with isAsync false it is sent before this returns, for
        /// callers whose process is about to end. Entries of extra go with the event's parameters.
        /// </summary>
        public void SubmitAction(EventCategory category, EventAction action, string label, Dictionary<string, object> extra = null, bool isAsync = true)
        {
            var parameters = new Dictionary<string, object>
            {
                { "category", category.ToString() },
                { "label", label },
                { "language", CurrentLanguage }
            };
            if (extra != null)
            {
                foreach (var item in extra)
                    parameters[item.Key] = item.Value;
            }
            if (isAsync)
                Task.Run(() => GA4Service.Instance.SendEvent(action.ToString(), parameters));
            else
                GA4Service.Instance.SendEvent(action.ToString(), parameters);
        }
    }
}
