/*
 * Holds the state of one data-change event for form code and implements InfoPath's semi-trust
 * event interfaces over this service's Form. The caller fills source, site, match expression,
 * operation and the old and new values through the setters. Handlers read that state and can call
 * ReportError, which builds an Error and keeps it on the event. After the handler runs, the caller
 * can read it back through the Error property. Parent wraps the site's underlying XML parent using
 * the form's namespace resolver.
 */
namespace BravoRo.Service.ManagedCode
{
	using System;
	using System.Runtime.InteropServices;
	using BravoRo.Service.Entity;
	using Microsoft.Office.Interop.InfoPath.SemiTrust;

  public class DataDOMEvent : Microsoft.Office.Interop.InfoPath.SemiTrust.DataDOMEvent, Microsoft.Office.Interop.InfoPath.SemiTrust.DocActionEvent, Microsoft.Office.Interop.InfoPath.SemiTrust.DocReturnEvent, Microsoft.Office.Interop.InfoPath.SemiTrust.DocEvent
  {
		public static string Insert = "Insert";
		public static string Update = "Update";
		public static string Delete = "Delete";

    private Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDocument;
    private bool returnStatus;
    private IXMLDOMNode source;
    private IXMLDOMNode site;
    private string matchExpression;
    private string operation;
    private object newValue;
    private object oldValue;
    private string returnMessage;

    /// <summary>
    /// Last error recorded by either ReportError overload; each call replaces the one before, and
    /// it stays null until one of them runs.
    /// </summary>
    private Error error;

    /// <summary>
    /// Form the event belongs to; Parent uses it and its XmlNsResolver to wrap the parent node.
    /// </summary>
    private Form form;

    public DataDOMEvent(Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDoc, Form frm)
    {
      xDocument = xDoc;
      form = frm;
    }

    public Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument XDocument
    {
      get
      {
        return xDocument;
      }
    }

    public bool ReturnStatus
    {
      get
      {
        return returnStatus;
      }
      set
      {
        returnStatus = value;
      }
    }

    public IXMLDOMNode Source
    {
      get
      {
        return source;
      }
      set
      {
        source = value;
      }
    }

    public IXMLDOMNode Site
    {
      get
      {
        return site;
      }
      set
      {
        site = value;
      }
    }

    public string MatchExpression
    {
      get
      {
        return matchExpression;
      }
      set
      {
        matchExpression = value;
      }
    }

    public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode Parent
    {
      get
      {
        // Only a site that implements IDOMNode exposes an XmlNode, so any other site, or a null
        // site, gives a null Parent.
        if (Site is IDOMNode)
        {
          IDOMNode node = (IDOMNode)Site;
          // Each read calls createXMLNode again on the site's current ParentNode, so the result
          // follows later moves of the site node.
          return XMLNode.createXMLNode(form, node.XmlNode.ParentNode, form.XmlNsResolver);
        }

        return null;
      }
    }

    public String Operation
    {
      get
      {
        return operation;
      }
      set
      {
        operation = value;
      }
    }

    public Object NewValue
    {
      get
      {
        return newValue;
      }
      set
      {
        newValue = value;
      }
    }

    public Object OldValue
    {
      get
      {
        return oldValue;
      }
      set
      {
        oldValue = value;
      }
    }

    public string ReturnMessage
    {
      get
      {
        return returnMessage;
      }
      set
      {
        returnMessage = value;
      }
    }

    public ErrorObject ReportError(
        [In] object varNode,
        [In] string bstrShortErrorMessage,
        [In] bool fSiteIndependent)
    {
      // The cast throws InvalidCastException when varNode is not an IDOMNode.
      IDOMNode node = (IDOMNode)varNode;

      // Short form: the condition name and detailed message are empty, the code is 0 and the type
      // is modeless.
      Error error = new Error();
      error.Node = node;
      error.ConditionName = "";
      error.ShortErrorMessage = bstrShortErrorMessage;
      error.DetailedErrorMessage = "";
      error.ErrorCode = 0;
      error.ErrorType = Error.modeless;
      this.error = error;

      return this.error;
    }

    public Microsoft.Office.Interop.InfoPath.SemiTrust.ErrorObject ReportError(
        [In] object varNode,
        [In] string bstrShortErrorMessage,
        [In] bool fSiteIndependent,
        [In] string bstrDetailedErrorMessage,
        [In] int lErrorCode,
        [In] string bstrType)
    {
      IDOMNode node = (IDOMNode)varNode;
      Error error = new Error();
      error.Node = node;
      error.ConditionName = "";
      error.ShortErrorMessage = bstrShortErrorMessage;
      error.DetailedErrorMessage = bstrDetailedErrorMessage;
      error.ErrorCode = lErrorCode;
      error.ErrorType = bstrType;

      // A null type falls back to modeless, as in the short overload; an empty string is kept as
      // given.
      if (error.ErrorType == null)
      {
        error.ErrorType = Error.modeless;
      }

      this.error = error;
      return this.error;
    }

    /// <summary>
    /// Always false.
    /// </summary>
    public bool IsUndoRedo
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Null until a ReportError overload has run on this instance.
    /// </summary>
    public Error Error
    {
      get
      {
        return this.error;
      }
    }
  }
}
