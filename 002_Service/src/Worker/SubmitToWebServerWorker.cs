/*
 * Posts the form's whole XML document to an HTTP handler named in the submit settings. The short
 * overload first looks up the login connection for the adapter. The full overload serializes
 * form.XmlDoc and sends it as UTF-8 bytes with the adapter's method and credentials. It then reads
 * the reply and, on success, remembers the login connection in the session.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    class SubmitToWebServerWorker
    {

        public static void submit2WebServer(Form form, DataHttpAdapter httpAdapter)
        {
            UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, httpAdapter);

            submit2WebServer( form,  httpAdapter, loginConnection);
        }

        public static void submit2WebServer(Form form, DataHttpAdapter httpAdapter, 
                UnauthorizedConnection loginConnection)
        {
            String url = httpAdapter.Href;

            JetIdCache idCache = new JetIdCache( form.XmlDoc.DocumentElement);

            String xmlString = DOMUtil.toString(form.XmlDoc);

            idCache.reset();

            byte[] dataArray = System.Text.Encoding.UTF8.GetBytes(xmlString);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = httpAdapter.Method;
            request.ContentType = "application/octet-stream";
            request.ContentLength = dataArray.Length;

            // KeepAlive false closes the connection after this one exchange.
            request.KeepAlive = false;

            request.PreAuthenticate = true;

            request.Credentials = DataWebUnauthorizedWorker.getCredentialCache(form.HttpContext, new Uri(httpAdapter.Href), loginConnection);

            Stream stream = request.GetRequestStream();
            stream.Write(dataArray, 0, dataArray.Length);

            stream.Close();

            // GetResponse throws WebException for error statuses such as 401 or 500, so the code
            // below runs only for a successful response.
            HttpWebResponse response =
                (HttpWebResponse)request.GetResponse();

            Stream answer = response.GetResponseStream();

            StreamReader sr = new StreamReader(answer, System.Text.Encoding.UTF8);
            string xmlResponse = sr.ReadToEnd();
            sr.Close();

            // Only 200 and 201 store the login connection, under the adapter's Id, and only when a
            // session exists. Other success codes such as 204 leave the session unchanged.
            if ((response.StatusCode == HttpStatusCode.OK) ||
                (response.StatusCode == HttpStatusCode.Created))
            {
                if (form.HttpContext.Session != null)
                {
                    form.HttpContext.Session[httpAdapter.Id] = loginConnection;
                }
            }

            response.Close();

        }
    }
}
