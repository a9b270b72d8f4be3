/*
 * Adds posted people to a person-picker field in the form's XML. Request parameters give three
 * things: the target element by JetId, the picker's PNGInfo entry by id, and a Principals document
 * with the chosen accounts. Existing Person entries with an empty AccountId are dropped, and
 * single-value pickers are cleared first. Each posted principal whose AccountName is not already
 * present becomes a new Person with DisplayName, AccountId and AccountType.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// add principals worker
    /// </summary>
    internal class PNGAddPrincipalsWorker
    {
        /// <summary>
        /// addPrincipals
        /// </summary>
        /// <param name="form"></param>
        public static void addPrincipals(Form form)
        {
            string xdoc_param_png_context_id = form.ParamTable["xdoc_param_png_context_id"] as string;
            string xdoc_param_png_id = form.ParamTable["xdoc_param_png_id"] as string;

            // An unknown context id leaves the document untouched.
            XmlElement targetElement = DOMUtil.findNodeByJetId(form, xdoc_param_png_context_id) as XmlElement;
            if (targetElement != null)
            {
                string xdoc_param_png_added_xml = form.ParamTable["xdoc_param_png_added_xml"] as string;
                XmlDocument xdoc_param_png_added_doc = new XmlDocument();
                xdoc_param_png_added_doc.LoadXml(xdoc_param_png_added_xml);

                // Keyed by the ids XSNViewFormatPNGPickerWorker assigns: "0", "1" and so on.
                PNGInfo pngInfo = form.Manifest.PNGInfoTable[xdoc_param_png_id] as PNGInfo;

                // AllowMultiple was lower-cased when the view was formatted, so an attribute
                // written as False also clears the existing content here.
                if (pngInfo.AllowMultiple.Equals("false"))
                {
                    targetElement.InnerXml = "";
                }

                // Person/AccountId relative to the target, with names built from the pc prefix and
                // resolved through form.XmlNsResolver.
                string matchPath = NamespaceUtil.toFullName("pc", "Person") + "/" + NamespaceUtil.toFullName("pc", "AccountId");
                ArrayList alist = new ArrayList();
                XmlNodeList nodeList = DOMUtil.selectNodes(targetElement, matchPath, 0, form.XmlNsResolver);
                foreach (XmlElement item in nodeList)
                {
                    string value = item.InnerText.Trim();
                    // A Person whose AccountId is blank is removed from the target as a whole.
                    // Non-blank ids are kept for the duplicate check below.
                    if (value.Length <= 0)
                    {
                        targetElement.RemoveChild(item.ParentNode);
                    }
                    else
                    {
                        alist.Add(value);
                    }
                }

                XmlNodeList principalNodeList = xdoc_param_png_added_doc.SelectNodes("/Principals/Principal");
                foreach (XmlElement principal in principalNodeList)
                {
                    string displayName = DOMUtil.getNodeValue(principal.SelectSingleNode("DisplayName"));
                    string accountName = DOMUtil.getNodeValue(principal.SelectSingleNode("AccountName"));
                    string principalType = DOMUtil.getNodeValue(principal.SelectSingleNode("PrincipalType"));
                    bool exists = false;
                    // Matching is exact and case-sensitive against the account names already
                    // present.
                    foreach (string aid in alist)
                    {
                        if (accountName.Equals(aid))
                        {
                            exists = true;
                        }
                    }
                    // alist is not updated with accounts added here, so a name repeated within the
                    // posted list is appended once per occurrence.
                    if (!exists)
                    {
                        // The elements are created in the form document itself so they can be
                        // appended to the target. Each Person gets its children in the order
                        // DisplayName, AccountId, AccountType.
                        XmlElement person = form.XmlDoc.CreateElement("pc", "Person", "http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
                        targetElement.AppendChild(person);

                        XmlElement displayNameElement = form.XmlDoc.CreateElement("pc", "DisplayName", "http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
                        displayNameElement.InnerText = displayName;
                        person.AppendChild(displayNameElement);

                        XmlElement accountIdElement = form.XmlDoc.CreateElement("pc", "AccountId", "http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
                        accountIdElement.InnerText = accountName;
                        person.AppendChild(accountIdElement);

                        XmlElement accountTypeElement = form.XmlDoc.CreateElement("pc", "AccountType", "http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
                        accountTypeElement.InnerText = DOMUtil.getNodeValue(principal.SelectSingleNode("PrincipalType"));
                        person.AppendChild(accountTypeElement);
                    }
                }
            }
        }
    }
}
