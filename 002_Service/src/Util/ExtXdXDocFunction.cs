using System;
using System.Xml;
using System.Xml.XPath;

using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// extension functions task:xdXDocument
	/// </summary>
	public class ExtXdXDocFunction
	{
		private Form form;

		public ExtXdXDocFunction(Form frm)
		{
			form = frm;
		}

		/// <summary>
		/// the document of a secondary data source, as a node-set holding its root node
		/// </summary>
		public XPathNodeIterator GetDOM(string dataObjectName)
		{
			XmlDocument doc = FormDataLoadWorker.GetXmlDoc(form, dataObjectName);
			// "/" selects the document node, so callers path from the root.
			return doc.CreateNavigator().Select("/");
		}

		/// <summary>
		/// the role of the current user (xdXDocument:get-Role()): the role the caller set in ObtaLioContext,
		/// else the initiator role on a new form, else the first role whose membership holds the user,
		/// else the default role of the form template
		/// </summary>
		public string getRole()
		{
			string role = form.JetContext.UserRole;
			// A non-empty role set by the caller overrides every rule of the manifest.
			if (role != null && role.Length > 0)
			{
				return role;
			}
			Roles roles = form.Manifest.Roles;
			if (roles == null)
			{
				return "";
			}
			if (roles.Initiator != null && isInitiatorForm())
			{
				return roles.Initiator;
			}
			if (roles.MembershipList != null)
			{
				string userName = getUserName();
				// Memberships are checked in list order, and the first match wins.
				foreach (Membership membership in roles.MembershipList)
				{
					if (isMember(membership, userName))
					{
						return membership.MemberOf;
					}
				}
			}
			return roles.DefaultRole;
		}

		private bool isInitiatorForm()
		{
			// Any value of the initiator parameter counts; only its presence is tested.
			if (form.Command != null && form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE))
			{
				return true;
			}
			return form.ParamTable != null && form.ParamTable[JetConstant.XDOC_PARAM_INITIATOR_FORM] != null;
		}

		private string getUserName()
		{
			string userName = form.JetContext.UserName;
			// The user name from the context is preferred, then the HTTP identity, else "".
			if ((userName == null || userName.Length <= 0)
				&& form.HttpContext != null && form.HttpContext.User != null)
			{
				userName = form.HttpContext.User.Identity.Name;
			}
			return userName == null ? "" : userName;
		}

		private bool isMember(Membership membership, string userName)
		{
			if (membership.Type == Membership.UserName)
			{
				foreach (string name in membership.NameList)
				{
					// User names are compared ordinally and ignoring case.
					if (name.Equals(userName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			else if (membership.Type == Membership.Group)
			{
				// Without an HTTP user, a group membership never matches.
				if (form.HttpContext != null && form.HttpContext.User != null)
				{
					foreach (string name in membership.NameList)
					{
						if (form.HttpContext.User.IsInRole(name))
						{
							return true;
						}
					}
				}
			}
			else if (membership.Type == Membership.GetUserNameFromData)
			{
				foreach (XmlNode node in selectUserNameNodes(membership))
				{
					// Values from the data are trimmed before comparison.
					if (DOMUtil.getNodeValue(node).Trim().Equals(userName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// the nodes holding user names, in the main document or in the data object of the membership
		/// </summary>
		private XmlNodeList selectUserNameNodes(Membership membership)
		{
			if (membership.DataObject == null)
			{
				return DOMUtil.selectNodes(form.XmlDoc.DocumentElement, membership.Select, 0, form.XmlNsResolver);
			}
			XmlDocument doc = FormDataLoadWorker.GetXmlDoc(form, membership.DataObject);
			if (doc.DocumentElement == null)
			{
				// A document without a root element yields its top-level nodes in place of a
				// selection.
				return doc.ChildNodes;
			}
			NamespaceResolver resolver = new NamespaceResolver(doc);
			// A resolver over the data document, with prefixes unified against the manifest, lets
			// the Select prefixes resolve there.
			resolver.unifyNamespaces(form.Manifest);
			return DOMUtil.selectNodes(doc.DocumentElement, membership.Select, 0, resolver);
		}
	}
}
