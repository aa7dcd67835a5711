/*
 * Checks the analytics path end to end: with isAsync false, SubmitAction must have posted the
 * whole JSON body before it returns, and a failed post must not reach the caller. The first test
 * listens with an HttpListener at the address the GA4Url setting names. It reads the one body,
 * answers 204, and parses the body back with the same serializer to check each field.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using Xunit;

namespace Setup.Tests
{
    public class TracingTests
    {
        [Fact]
        public async Task SubmitActionPostsTheEventBeforeItReturns()
        {
            using (var listener = new HttpListener())
            {
                // The address of the GA4Url setting in this project's App.config.
                listener.Prefixes.Add("http://127.0.0.1:18765/mp/collect/");
                listener.Start();
                var received = new List<string>();
                // Runs on another thread because GetContext blocks, while the send below blocks
                // this thread until the listener has answered.
                var answering = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                        received.Add(reader.ReadToEnd());
                    context.Response.StatusCode = 204;
                    context.Response.Close();
                });
                // The singletons are shared across the test process, so these values stay set for
                // tests that run later.
                TracingService.Instance.SetParameters("2.1.0", "2.1.0.5", "Store");
                TracingUserAction.Instance.CurrentLanguage = "de-DE";

                // With isAsync false the post happens on this thread, so received already holds
                // the body when the asserts run.
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Install_Finished, "install_finished=successful", null, false);

                Assert.Single(received);
                // JavaScriptSerializer returns objects as Dictionary<string, object> and arrays as
                // object[], which is why the casts are needed.
                var body = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(received[0]);
                var sent = (Dictionary<string, object>)((object[])body["events"])[0];
                var parameters = (Dictionary<string, object>)sent["params"];
                // The id is a new Guid for each GA4Service instance, so only its presence is
                // checked.
                Assert.False(string.IsNullOrEmpty((string)body["client_id"]));
                Assert.Equal("Install_Finished", sent["name"]);
                Assert.Equal("Download_Install_Desktop", parameters["category"]);
                Assert.Equal("install_finished=successful", parameters["label"]);
                Assert.Equal("2.1.0", parameters["version"]);
                Assert.Equal("2.1.0.5", parameters["ga_version"]);
                Assert.Equal("Store", parameters["source"]);
                Assert.Equal("de-DE", parameters["language"]);
                // Awaited last so that an exception on the listener thread also fails the test.
                await answering;
            }
        }

        /// <summary>
        /// SendEvent catches the refused post and logs it; the synchronous path is used so that an
        /// uncaught exception would surface in this call.
        /// </summary>
        [Fact]
        public void SubmitActionGoesOnWhenTheSendFails()
        {
            // Nothing listens at the setting's address now.
            Assert.Null(Record.Exception(() => TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Close, "close_app", null, false)));
        }
    }
}
