/*
 * Removes Person entries under a context element of the form's XML. The context element is found
 * by a JetId and the Person by an account id, both read from the form's ParamTable.
 */
using System;
using System.Xml;
using BravoRo.Service;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class PNGDeletePrincipalWorker
    {
        public PNGDeletePrincipalWorker()
        {
        }
		
		public static void deletePrincipal(Form form)
		{
			string contextJetId = form.ParamTable["xdoc_param_png_context_id"] as string;

            XmlNode contextNode = DOMUtil.findNodeByJetId(form, contextJetId) as XmlElement;
			if (contextNode != null)
			{
				string accountId = form.ParamTable["xdoc_param_png_account_id"] as string;

				string xpath = "pc:Person/pc:AccountId";
				XmlNodeList accountIdNodeList = DOMUtil.selectNodes(contextNode, xpath
					, 0, form.XmlNsResolver);
				foreach (XmlElement accountIdNode in accountIdNodeList)
				{
					string currentAccountId = accountIdNode.InnerText.Trim();
					// A Person whose AccountId is blank after trimming is removed whatever account
					// id was requested. With no account id parameter, only blank entries are
					// removed.
					if (currentAccountId.Length <= 0)
					{
						contextNode.RemoveChild(accountIdNode.ParentNode);
						continue;
					}

					if (currentAccountId.Equals(accountId))
					{
						contextNode.RemoveChild(accountIdNode.ParentNode);
					}
				}
			}
		}
    }
}
