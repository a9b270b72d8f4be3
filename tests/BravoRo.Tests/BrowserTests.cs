/*
 * Runs one end-to-end test of the web client, started by its script if nothing answers yet, in a
 * headless Chromium that the nested Cdp class controls over a DevTools WebSocket. The test goes
 * through uploading a template, filling it in, uploading a picture, adding and removing rows,
 * clicking a button, switching views, saving and reopening, and checks the DOM after each step.
 * Open, Submit and PostBack each run a step and then wait: for the new page to load, or for the
 * post-back to end without an error message. The finally block always closes the browser and
 * deletes its files, but stops the web client only when this test started it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace BravoRo.Tests
{
    /// <summary>
    /// The web client (start-webclient.sh) in headless Chromium, driven over the DevTools protocol as a person would use
    /// the page: js/obtalio.js posts the form's changes and commands to xdoc.aspx and shows the answers.
    /// </summary>
    public class BrowserTests
    {
        /// <summary>
        /// StartWebClient checks this address to see whether the web client is already running, and
        /// every page the test opens is under it.
        /// </summary>
        const string Site = "http://127.0.0.1:8090/";

        [Fact]
        public void FormFromTheWebClientCanBeFilledInAndSaved()
        {
            // True only when this test launched the web client, so the finally block does not stop
            // a server that was already running.
            bool started = StartWebClient();
            string profile = Path.Combine(Path.GetTempPath(), "chromium-" + Guid.NewGuid());
            string xsn = profile + ".xsn";
            File.WriteAllBytes(xsn, TestHost.Xsn("webform"));
            // Port 0 lets Chromium pick a free debugging port, which it writes into
            // DevToolsActivePort in the profile folder, where Cdp.Connect looks for it.
            var chromium = Process.Start(new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-background-networking "
                + "--disable-component-update --disable-sync --no-first-run --remote-debugging-port=0 --user-data-dir=" + profile + " about:blank")
                { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected, so it must be read to the end: if the pipe buffer
            // fills, the browser can block on writing to it.
            chromium.ErrorDataReceived += (s, e) => { };
            chromium.BeginErrorReadLine();
            try
            {
                using (var page = Cdp.Connect(profile))
                {
                    // register the XSN through the page's upload form
                    page.Open(Site + "Index.aspx?content=example_register");
                    // DOM.querySelector needs a node id to search from, so the document's root
                    // node id is fetched first.
                    var doc = page.Send("DOM.getDocument", null);
                    var input = page.Send("DOM.querySelector", new { nodeId = ((Dictionary<string, object>)doc["root"])["nodeId"], selector = "input[type=file]" });
                    // Sets the file input to the XSN path on disk, as if a user had chosen that
                    // file.
                    page.Send("DOM.setFileInputFiles", new { nodeId = input["nodeId"], files = new[] { xsn } });
                    // Clicking Upload loads a new page, so this uses Submit rather than PostBack.
                    page.Submit("document.querySelector('input[type=submit][value=Upload]').click()");
                    Assert.Contains("Successfully registered", page.Eval("document.body.textContent"));

                    page.Open(Site + "Index.aspx?content=example_edit&xdoc_param_xsn_uri=onlyone.xsn");
                    // typing a value and leaving the field refreshes the calculated field
                    page.Eval("document.getElementById('_0_0_my:name').focus()");
                    // Input.insertText types into whichever element has focus, so the focus call
                    // above has to run first.
                    page.Send("Input.insertText", new { text = "Ann" });
                    page.PostBack("document.getElementById('_0_0_my:name').blur()");
                    Assert.Equal("Hello Ann", page.Eval("document.getElementById('_0_1_my:greeting').value"));

                    // a chosen picture is uploaded and shows in its control (js/obtalio.js sets its src from xd:inline)
                    page.PostBack("ObtaLio_Upload('xImage', document.querySelector('img.xdInlinePicture').id, new File([Uint8Array.from(atob('" + Png + "'), c => c.charCodeAt(0))], 'red.png'))");
                    // 4 means the uploaded image loaded; a broken image has naturalWidth 0 and
                    // fails the check.
                    Assert.Equal("4", page.Eval(PictureWidth));

                    // a row is added (placeholder), typed into, and the first one removed (context menu)
                    page.PostBack("document.getElementById('ObtaLio_Placeholder0').click()");
                    // "first," is the values of two row inputs joined: the form's existing row
                    // "first" and the new, empty row.
                    Assert.Equal("first,", page.Eval("Array.from(document.querySelectorAll('tr[id$=\"my:item\"] input')).map(i => i.value).join()"));
                    page.Eval("document.getElementById('_0_3_1_0_my:desc').focus()");
                    page.Send("Input.insertText", new { text = "second" });
                    // This blur is not awaited as a post-back; the PostBack after the menu click
                    // waits until no post-back is running or cached.
                    page.Eval("document.getElementById('_0_3_1_0_my:desc').blur()");
                    // bubbles: true lets listeners on ancestor elements receive the event; it
                    // targets the first row's field so the menu applies to that row.
                    page.Eval("document.getElementById('_0_3_0_0_my:desc').dispatchEvent(new MouseEvent('contextmenu', { bubbles: true, clientX: 20, clientY: 20 }))");
                    page.PostBack(MenuItem("Remove Item"));
                    // Only "second" is left, so the row removed was the first one.
                    Assert.Equal("second", page.Eval("Array.from(document.querySelectorAll('tr[id$=\"my:item\"] input')).map(i => i.value).join()"));

                    // the button's rule sets the status
                    page.PostBack("document.querySelector('input[value=Mark]').click()");
                    Assert.Equal("clicked", page.Eval("document.getElementById('_0_2_my:status').value"));

                    // the other view opens (context menu), with the value typed in the first one
                    page.Eval("document.getElementById('_0_2_my:status').dispatchEvent(new MouseEvent('contextmenu', { bubbles: true, clientX: 20, clientY: 20 }))");
                    page.PostBack(MenuItem("Summary"));
                    Assert.Contains("Summary", page.Eval("document.getElementById('xdoc_view').textContent"));
                    Assert.Equal("Ann", page.Eval("document.getElementById('_0_0_my:name').value"));

                    // the saved XML holds what was typed
                    page.Submit("document.querySelector('input[value=Save]').click()");
                    // The page that Save loads shows the form's XML in a textarea.
                    string xml = page.Eval("document.querySelector('textarea').value");
                    Assert.Contains("<my:name>Ann</my:name>", xml);
                    Assert.Contains("<my:greeting>Hello Ann</my:greeting>", xml);
                    Assert.Contains("<my:status>clicked</my:status>", xml);
                    Assert.Contains("<my:items><my:item><my:desc>second</my:desc></my:item></my:items>", xml);
                    Assert.Contains("<my:picture>" + Png + "</my:picture>", xml);

                    // the saved XML opened again shows the picture again
                    page.Submit("document.querySelector('input[value=\"Open this XML\"]').click()");
                    Assert.Equal("4", page.Eval(PictureWidth));
                    // Closing the browser here lets the WaitForExit in the finally block usually
                    // return without killing the process.
                    page.Send("Browser.close", null);
                }
            }
            finally
            {
                // Waits up to 5 s and then kills the process; the second WaitForExit makes sure
                // the process has ended before its profile folder is deleted.
                if (!chromium.WaitForExit(5000)) chromium.Kill();
                chromium.WaitForExit();
                Directory.Delete(profile, true);
                File.Delete(xsn);
                if (started) Process.Start("bash", Path.Combine(TestHost.Root, "003_AbstractClient", "start-webclient.sh") + " stop").WaitForExit();
            }
        }

        // a 4×4 PNG, and the width of the picture the form's inline picture control shows once it is loaded
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg==";
        /// <summary>
        /// Eval waits for this promise. It resolves at once if the image has finished loading, or
        /// else on its load or error event.
        /// </summary>
        const string PictureWidth = "new Promise(done => { var i = document.querySelector('img.xdInlinePicture'); if (i.complete) done(i.naturalWidth); else i.onload = i.onerror = () => done(i.naturalWidth); })";

        // clicks the shown item of the context menu with this caption
        static string MenuItem(string caption)
        {
            // Only visible rows whose text is exactly the caption match. If none matches, find
            // gives undefined, .click() throws, and Eval turns that into a failed test.
            return "Array.from(document.querySelectorAll('#xdoc_menu tr')).find(tr => tr.style.display != 'none' && tr.textContent == '" + caption + "').click()";
        }

        static bool StartWebClient()
        {
            // Any answer means the client is already running. A WebException, from no connection
            // or an HTTP error status, leads to starting it.
            try { WebRequest.Create(Site + "Index.aspx").GetResponse().Close(); return false; }
            catch (WebException) { }
            var start = Process.Start(new ProcessStartInfo("bash", Path.Combine(TestHost.Root, "003_AbstractClient", "start-webclient.sh")) { UseShellExecute = false });
            start.WaitForExit();
            // The start script must exit with 0, or the test fails here.
            Assert.Equal(0, start.ExitCode);
            return true;
        }

        /// <summary>A page of Chromium over the DevTools protocol: commands and their results, events dropped.</summary>
        class Cdp : IDisposable
        {
            readonly ClientWebSocket socket = new ClientWebSocket();
            readonly JavaScriptSerializer json = new JavaScriptSerializer();
            /// <summary>
            /// Each command gets the next id, and Send matches replies to commands by this id.
            /// </summary>
            int lastId;

            public static Cdp Connect(string profile)
            {
                string portFile = Path.Combine(profile, "DevToolsActivePort");
                // Polls for up to 300 × 100 ms = 30 s until Chromium has written the port file,
                // then waits 200 ms more before reading the port from its first line.
                for (int i = 0; i < 300 && !File.Exists(portFile); i++) Thread.Sleep(100);
                Thread.Sleep(200);
                string port = File.ReadAllLines(portFile)[0];
                var cdp = new Cdp();
                using (var reader = new StreamReader(WebRequest.Create("http://127.0.0.1:" + port + "/json/list").GetResponse().GetResponseStream()))
                {
                    // /json/list lists the debugging targets, and the test connects to the first
                    // one of type "page".
                    foreach (Dictionary<string, object> target in (object[])cdp.json.DeserializeObject(reader.ReadToEnd()))
                        if ((string)target["type"] == "page")
                        {
                            cdp.socket.ConnectAsync(new Uri((string)target["webSocketDebuggerUrl"]), CancellationToken.None).Wait();
                            return cdp;
                        }
                }
                throw new InvalidOperationException("no page in Chromium");
            }

            public Dictionary<string, object> Send(string method, object parameters)
            {
                int id = ++lastId;
                // A null parameter is sent as an empty object, so the "params" field is always a
                // JSON object.
                byte[] message = Encoding.UTF8.GetBytes(json.Serialize(new Dictionary<string, object> { { "id", id }, { "method", method }, { "params", parameters ?? new object() } }));
                socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                while (true)
                {
                    var answer = (Dictionary<string, object>)json.DeserializeObject(Receive());
                    // Skips events, which carry no id, and replies to earlier commands until the
                    // reply to this command arrives.
                    if (!answer.ContainsKey("id") || (int)answer["id"] != id) continue;
                    if (answer.ContainsKey("error")) throw new InvalidOperationException(method + ": " + json.Serialize(answer["error"]));
                    return (Dictionary<string, object>)answer["result"];
                }
            }

            string Receive()
            {
                var text = new MemoryStream();
                // A message can arrive in several frames, so reads are appended until
                // EndOfMessage. Each read gets at most 30 s.
                var buffer = new byte[65536];
                WebSocketReceiveResult result;
                do
                {
                    var receive = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (!receive.Wait(30000)) throw new TimeoutException("no answer from Chromium");
                    result = receive.Result;
                    text.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                return Encoding.UTF8.GetString(text.ToArray());
            }

            /// <summary>The value of a script (a promise is awaited); an exception in the page fails the test.</summary>
            public string Eval(string script)
            {
                // awaitPromise makes Chromium return the promise's resolved value, and
                // returnByValue returns that value as JSON instead of an object reference.
                var result = Send("Runtime.evaluate", new { expression = script, awaitPromise = true, returnByValue = true });
                if (result.ContainsKey("exceptionDetails")) throw new InvalidOperationException(script + ": " + json.Serialize(result["exceptionDetails"]));
                var value = (Dictionary<string, object>)result["result"];
                // A JavaScript true comes back as a C# bool, which ToString turns into "True"; the
                // number 4 becomes "4". Undefined and null both give null.
                return value.ContainsKey("value") && value["value"] != null ? value["value"].ToString() : null;
            }

            public void Open(string url)
            {
                // Page.navigate returns before the new page loads, so WaitForPage also checks that
                // location.href equals the URL.
                Send("Page.navigate", new { url = url });
                WaitForPage(url);
            }

            /// <summary>Runs a script that leaves the page, and waits for the next one.</summary>
            public void Submit(string script)
            {
                // The flag lives only on the current window, so a freshly loaded document lacks it
                // and WaitForPage cannot mistake the old page's readyState for the new one's.
                Eval("window.obtalioOldPage = true; " + script);
                WaitForPage(null);
            }

            void WaitForPage(string url)
            {
                // Checks every 100 ms for up to 30 s.
                for (int i = 0; i < 300; i++)
                {
                    Thread.Sleep(100);
                    try
                    {
                        if (Eval("document.readyState == 'complete' && !window.obtalioOldPage" + (url == null ? "" : " && location.href == '" + url + "'")) == "True") return;
                    }
                    catch (InvalidOperationException) { } // the old page's context went away
                }
                throw new TimeoutException("page not loaded: " + url);
            }

            /// <summary>Runs a script that starts a post-back, and waits until its answer is shown.</summary>
            public void PostBack(string script)
            {
                // The promise checks every 50 ms, up to 400 times (about 20 s), until neither a
                // running nor a cached post-back is left, and gives false on timeout.
                Eval(script);
                Assert.Equal("True", Eval("new Promise(done => { var n = 0; (function wait() { if (!ObtaLio_Postbacking && !ObtaLio_CachedPostback) done(true); "
                    + "else if (++n > 400) done(false); else setTimeout(wait, 50); })(); })"));
                // Gives null when there is no xdoc_message element. If the element exists, even
                // with empty text, the test fails and shows that text.
                string message = Eval("document.getElementById('xdoc_message') && document.getElementById('xdoc_message').textContent");
                Assert.True(message == null, message);
            }

            public void Dispose()
            {
                socket.Dispose();
            }
        }
    }
}
