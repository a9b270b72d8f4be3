/*
 * Runs a web-service query for a form. It builds a SOAP request from the form's XML, posts it with
 * credentials derived from a login connection, loads the reply as XML and passes it to
 * DataObjectWSUtil to update the form's document. On an OK or Created status, the login connection
 * is cached in the session under the adapter's id.
 */
namespace BravoRo.Service.Worker
{
  using System;
  using System.IO;
  using System.Net;
  using System.Text;
  using System.Xml;

  using BravoRo.Service.Entity;
  using BravoRo.Service.Util;

  class DataObjectWSQueryWorker
  {
    public static void queryDoc(Form form, DataWSAdapter wsAdapter)
    {
      // This overload only finds the login connection, then delegates.
      UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, wsAdapter);

      queryDoc(form, wsAdapter, loginConnection);
    }

    public static void queryDoc(Form form, DataWSAdapter wsAdapter,
          UnauthorizedConnection loginConnection)
    {
      XmlDocument soapRequestDoc = DataObjectWSUtil.buildSoapRequestDoc(wsAdapter, form.XmlDoc, form.XmlNsResolver);

      HttpWebRequest httpWR1 = (HttpWebRequest)WebRequest.Create(wsAdapter.ServiceUrl);

      httpWR1.Headers.Add ("SOAPAction", wsAdapter.SoapAction);
      httpWR1.ContentType = "text/xml;charset=\"utf-8\"";
      httpWR1.Accept = "text/xml";
      httpWR1.Method = "POST";
      httpWR1.PreAuthenticate = true;
      httpWR1.Credentials = DataWebUnauthorizedWorker.getCredentialCache(form.HttpContext, new Uri(wsAdapter.ServiceUrl), loginConnection);

      Stream requestStream = httpWR1.GetRequestStream();
      // The body is the request document's OuterXml encoded as UTF-8, matching the charset
      // declared in ContentType.
      byte [] bodyBytes = Encoding.UTF8.GetBytes(soapRequestDoc.OuterXml);

      requestStream.Write(bodyBytes, 0, bodyBytes.Length);
      requestStream.Close();

      // GetResponse throws WebException for error statuses, so a reply that gets this far is
      // parsed and applied to the form before the status is checked.
      HttpWebResponse response = ( HttpWebResponse )httpWR1.GetResponse();
      Stream responseStream = response.GetResponseStream();

      StreamReader reader1 = new StreamReader(responseStream);
      String responseMsg = reader1.ReadToEnd();

      XmlDocument soapResponseDoc = new XmlDocument();
      soapResponseDoc.LoadXml(responseMsg);

      NamespaceResolver soapNsResolver = new NamespaceResolver(soapResponseDoc);

      DataObjectWSUtil.setSoapResponseDoc(wsAdapter, form.XmlDoc, form.XmlNsResolver,
        soapResponseDoc, soapNsResolver);

      // Only a 200 or a 201 stores the connection, and only when the HTTP context has a session.
      if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
      {
        if(form.HttpContext.Session != null)
        {
          form.HttpContext.Session[wsAdapter.Id] = loginConnection;
        }
      }

      response.Close();
    }
  }
}
