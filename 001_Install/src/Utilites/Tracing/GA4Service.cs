/*
 * Posts an analytics event as JSON to the address in the GA4Url app setting, through one shared
 * instance whose client id stays the same while the process runs. TracingService fills Version,
 * GAVersion and PSource, and TracingUserAction calls SendEvent with each event's name and
 * parameters. The three shared values are added to those parameters just before the body is built.
 * A failure in building, serializing or posting is caught and logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Install.Utilites.Tracing
{
    /// <summary>
    /// Sends analytics events as GA4 Measurement Protocol posts to the address in the App.config
    /// setting GA4Url. A failed send is logged and goes no further.
    /// </summary>
    class GA4Service
    {
        private static GA4Service _instance;
        private static object _lockInit = new object();
        /// <summary>
        /// Made once per instance, and since there is a single instance, every event of the process
        /// carries the same client_id.
        /// </summary>
        private readonly string clientId = Guid.NewGuid().ToString();

        private GA4Service() { }

        public static GA4Service Instance
        {
            get
            {
                // Double-checked lock: the outer test skips the lock once the instance exists, and
                // the inner test keeps two threads that both saw null from making two instances
                // with differing client ids.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new GA4Service();
                        }
                    }
                }
                return _instance;
            }
        }

        public string Version { get; set; }
        public string GAVersion { get; set; }

        /// <summary>
        /// The source the program was started with (gs:).
        /// </summary>
        public string PSource { get; set; }

        public void SendEvent(string name, Dictionary<string, object> parameters)
        {
            try
            {
                // Writes into the caller's dictionary, overwriting any version, ga_version or
                // source key it already had; these are null until SetParameters has run.
                parameters["version"] = Version;
                parameters["ga_version"] = GAVersion;
                parameters["source"] = PSource;
                // The body has the shape { client_id, events: [ { name, params } ] }, for example
                // name Install_Finished with params category, label, language, version, ga_version
                // and source, as the tracing test reads back.
                var body = new Dictionary<string, object>
                {
                    { "client_id", clientId },
                    { "events", new[] { new Dictionary<string, object> { { "name", name }, { "params", parameters } } } }
                };
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // UploadString posts the text and blocks until the response; an unreachable
                    // address or an error status throws, and the catch below logs it.
                    client.UploadString(ConfigurationManager.AppSettings["GA4Url"], new JavaScriptSerializer().Serialize(body));
                }
            }
            catch (Exception e)
            {
                LogMessage.Write($"analytics <{name}> failed: {e.Message}");
            }
        }
    }
}
