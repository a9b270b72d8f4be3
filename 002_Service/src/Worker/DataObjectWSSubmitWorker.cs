/*
 * Sends form data to a SOAP operation. When the adapter has an input message, the request is built
 * from that message with its part fragments filled from the form or a data object; otherwise it is
 * built from the whole form document. The request is POSTed with credentials from
 * DataWebUnauthorizedWorker. On 200 or 201 the login connection is stored in the Session under the
 * adapter id; any other status returned adds a modal message.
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

  /// <summary>
  /// Submits the form data to a web service operation (SOAP); the response is not merged.
  /// </summary>
  class DataObjectWSSubmitWorker
  {
    public static void submitDoc(Form form, DataWSAdapter wsAdapter)
    {
      // The login connection is resolved once, so the same object supplies the credentials and is
      // later stored in the Session.
      UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, wsAdapter);

      submitDoc(form, wsAdapter, loginConnection);
    }

    public static void submitDoc(Form form, DataWSAdapter wsAdapter,
          UnauthorizedConnection loginConnection)
    {
      XmlDocument soapRequestDoc;
      if (wsAdapter.Input != null)
      {
        XmlDocument inputDoc = buildInputDoc(form, wsAdapter.Input);
        soapRequestDoc = DataObjectWSUtil.buildSoapRequestDoc(wsAdapter, inputDoc, new NamespaceResolver(inputDoc));
      }
      else
      {
        soapRequestDoc = DataObjectWSUtil.buildSoapRequestDoc(wsAdapter, form.XmlDoc, form.XmlNsResolver);
      }

      HttpWebRequest httpWR1 = (HttpWebRequest)WebRequest.Create(wsAdapter.ServiceUrl);

      httpWR1.Headers.Add ("SOAPAction", wsAdapter.SoapAction);
      httpWR1.ContentType = "text/xml;charset=\"utf-8\"";
      httpWR1.Accept = "text/xml";
      httpWR1.Method = "POST";
      httpWR1.PreAuthenticate = true;
      // The credentials are built for the service URI; PreAuthenticate sends them with the request
      // rather than waiting for a challenge.
      httpWR1.Credentials = DataWebUnauthorizedWorker.getCredentialCache(form.HttpContext, new Uri(wsAdapter.ServiceUrl), loginConnection);

      Stream requestStream = httpWR1.GetRequestStream();
      byte [] bodyBytes = Encoding.UTF8.GetBytes(soapRequestDoc.OuterXml);

      requestStream.Write(bodyBytes, 0, bodyBytes.Length);
      requestStream.Close();

      // HttpWebRequest raises error statuses from GetResponse as a WebException, so the else
      // branch below sees only other non-error codes.
      HttpWebResponse response = ( HttpWebResponse )httpWR1.GetResponse();

      if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
      {
        if(form.HttpContext.Session != null)
        {
          form.HttpContext.Session[wsAdapter.Id] = loginConnection;
        }
      }
      else
      {
        form.ModalMessageList.Add(MessageUtil.HttpErrorToSubmit(response.StatusCode));
      }

      response.Close();
    }

    /// <summary>
    /// The input message of the operation with its part fragments replaced by
    /// the nodes of the form (or of the data object named by the fragment).
    /// </summary>
    private static XmlDocument buildInputDoc(Form form, DataInput input)
    {
      XmlDocument inputDoc = DOMUtil.buildDoc(input.SourceContent);
      NamespaceResolver inputNsResolver = new NamespaceResolver(inputDoc);
      inputNsResolver.unifyNamespaces(form.Manifest);

      foreach (DataPartFragment partFragment in input.PartFragmentList)
      {
        XmlDocument sourceDoc = form.XmlDoc;
        NamespaceResolver sourceNsResolver = form.XmlNsResolver;
        if (partFragment.DataObject != null)
        {
          // A fragment tied to a data object reads from that object's document with its own
          // resolver; an empty document is an error rather than an empty part.
          sourceDoc = FormDataLoadWorker.GetXmlDoc(form, partFragment.DataObject);
          if (sourceDoc.DocumentElement == null)
          {
            throw new ObtaLioException("No data object " + partFragment.DataObject, "DOWSS01");
          }
          sourceNsResolver = new NamespaceResolver(sourceDoc);
          sourceNsResolver.unifyNamespaces(form.Manifest);
        }

        // The replace nodes are selected once per fragment and reused for every match node.
        XmlNodeList replaceNodeList = DOMUtil.selectNodes(sourceDoc, partFragment.ReplaceWith, 0, sourceNsResolver);
        XmlNodeList matchNodeList = DOMUtil.selectNodes(inputDoc, partFragment.Match, 0, inputNsResolver);
        foreach (XmlNode matchNode in matchNodeList)
        {
          if (matchNode is XmlElement)
          {
            XmlElement matchElement = (XmlElement)matchNode;
            // An element match is emptied first, then filled with each replace node in document
            // order.
            DOMUtil.removeChildNodes(matchElement);
            foreach (XmlNode replaceNode in replaceNodeList)
            {
              // Only the exact string "yes" sends as string; null or any other value copies the
              // subtree.
              appendFragment(matchElement, replaceNode, "yes".Equals(partFragment.SendAsString));
            }
          }
          else
          {
            // A non-element match, such as an attribute, gets the replace values joined with no
            // separator: "a" and "b" give "ab".
            StringBuilder value = new StringBuilder();
            foreach (XmlNode replaceNode in replaceNodeList)
            {
              value.Append(DOMUtil.getNodeValue(replaceNode));
            }
            DOMUtil.setNodeValue(matchNode, value.ToString());
          }
        }
      }
      return inputDoc;
    }

    /// <summary>
    /// A group (or the whole document) is copied as a subtree, or as its XML text when sendAsString;
    /// a field or an attribute gives its value.
    /// </summary>
    private static void appendFragment(XmlElement matchElement, XmlNode replaceNode, bool sendAsString)
    {
      XmlDocument inputDoc = matchElement.OwnerDocument;
      if (replaceNode is XmlDocument)
      {
        // A whole document is treated as its root element.
        replaceNode = ((XmlDocument)replaceNode).DocumentElement;
      }

      // Only an element with child elements is copied as a subtree; a leaf element or an attribute
      // contributes just its value as text.
      if (replaceNode is XmlElement && DOMUtil.hasElementChildren((XmlElement)replaceNode))
      {
        XmlNode copy = inputDoc.ImportNode(replaceNode, true);
        // Jet ids are removed from the imported copy, inside it and on its root, so they are not
        // sent; the form's own nodes keep theirs.
        DOMUtil.removeInnerJetId(copy);
        ((XmlElement)copy).RemoveAttribute(JetConstant.JetId);
        if (sendAsString)
        {
          // As a text node, the markup is escaped when the request is serialized, so the service
          // receives the fragment as a string value.
          matchElement.AppendChild(inputDoc.CreateTextNode(copy.OuterXml));
        }
        else
        {
          matchElement.AppendChild(copy);
        }
      }
      else
      {
        matchElement.AppendChild(inputDoc.CreateTextNode(DOMUtil.getNodeValue(replaceNode)));
      }
    }
  }
}
