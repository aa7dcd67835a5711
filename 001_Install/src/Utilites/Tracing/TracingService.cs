/*
 * Copies the version, GA version and source into the shared GA4Service so that every later event
 * carries them, and offers a static shortcut that forwards an event to TracingUserAction. Events
 * sent before SetParameters runs carry null for those three values.
 */
using Install.Utilites.Tracing.Enum;

namespace Install.Utilites.Tracing
{
    /// <summary>
    /// Holds the parameters that every analytics event carries.
    /// </summary>
    class TracingService
    {
        private static TracingService _instance;
        private static object _lockInit = new object();

        private TracingService() { }

        public static TracingService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new TracingService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Call before the first event; values set here replace earlier ones for every event sent
        /// afterwards.
        /// </summary>
        public void SetParameters(string version, string gaVersion, string gaSource)
        {
            GA4Service.Instance.Version = version;
            GA4Service.Instance.GAVersion = gaVersion;
            GA4Service.Instance.PSource = gaSource;
        }

        /// <summary>
        /// Uses SubmitAction's defaults, so there are no extra parameters and the post runs in the
        /// background without the caller waiting.
        /// </summary>
        public static void Tracing(EventCategory category, EventAction action, string label)
        {
            TracingUserAction.Instance.SubmitAction(category, action, label);
        }
    }
}
