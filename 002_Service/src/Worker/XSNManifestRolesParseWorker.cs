/*
 * Reads the roles section of a form manifest into an Entity.Roles object and stores it on
 * manifest.Roles. Elements are located with the manifest's own prefix and namespace resolver. The
 * roles element supplies the default role and an optional initiator. Its role children supply the
 * role names, and the children of its membership element become Membership entries of three kinds.
 * A required attribute that is missing or empty raises ObtaLioException with a code, and
 * parseNameList splits semicolon-separated name attributes.
 */
using System;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Parse manifest.xsf document to get roles list
	/// </summary>
	internal class XSNManifestRolesParseWorker
	{
		public static void parseRoles(Entity.Manifest manifest)
		{
			System.Xml.XmlElement eleManifest = manifest.Doc.DocumentElement;
			string xsfPrefix = manifest.XsfPrefix;

			// Get roles element.
			string rolesPath = Util.NamespaceUtil.toFullName(xsfPrefix, "roles");
			// Without a roles element, the method returns without touching manifest.Roles.
			System.Xml.XmlElement eleRoles = (System.Xml.XmlElement)Util.DOMUtil.selectANode(eleManifest, rolesPath, manifest.NsResolver);
		
			if (eleRoles != null)
			{
				Entity.Roles apiRoles = new Entity.Roles();

				System.Collections.ArrayList roleList = new System.Collections.ArrayList();
				System.Collections.ArrayList membershipList = new System.Collections.ArrayList();


				// GetAttribute returns an empty string for a missing attribute, so the length test
				// covers both missing and empty values. default is required; initiator is
				// optional.
				string strValue = eleRoles.GetAttribute("default");
				if (strValue.Length <=0)
					throw new ObtaLioException("Cannot find roles - default attribute.", "XMRPW01");
				apiRoles.DefaultRole = strValue;

				strValue = eleRoles.GetAttribute("initiator");
				if (strValue.Length > 0)
					apiRoles.Initiator = strValue;

				// Role names are collected in document order, and duplicates are kept.
				System.Xml.XmlNodeList nlRoles = Util.DOMUtil.selectNodes(eleRoles, Util.NamespaceUtil.toFullName(xsfPrefix, "role"), 
					(int) Service.Util.DOMUtil.XPathResultType.XPFT_NODE_SET, manifest.NsResolver);
				foreach (System.Xml.XmlElement eleRole in nlRoles)
				{
					strValue = eleRole.GetAttribute("name");
					if (strValue.Length <= 0)
						throw new ObtaLioException("Cannot find role - name attribute.", "XMRPW02");
					roleList.Add(strValue);
				}

#region get memberOf and contains information
                // These qualified names are compared as strings with each child's Name. A
                // membership child therefore matches only when it is written with the same prefix
                // as xsfPrefix.
                string funPath = Util.NamespaceUtil.toFullName(xsfPrefix, "getUserNameFromData");
                string userNamePath = Util.NamespaceUtil.toFullName(xsfPrefix, "userName");
                string groupPath = Util.NamespaceUtil.toFullName(xsfPrefix, "group");


                System.Xml.XmlElement memberships = (System.Xml.XmlElement)Util.DOMUtil.selectANode(eleRoles, Util.NamespaceUtil.toFullName(xsfPrefix, "membership"), manifest.NsResolver);
                // A roles element without a membership element yields an empty membership list.
                if (memberships != null)
                {
                    foreach (System.Xml.XmlNode n in memberships.ChildNodes)
                    {
                        // Non-element children such as comments or whitespace are skipped, and so
                        // are elements with any other name.
                        if (n is System.Xml.XmlElement)
                        {
                            System.Xml.XmlElement eleCurrent = (System.Xml.XmlElement)n;
                            if (eleCurrent.Name.Equals(funPath))
                            {
                                Entity.Membership membership = new Entity.Membership();
                                membership.Type = Entity.Membership.GetUserNameFromData;
                                
                                // getUserNameFromData requires memberOf and select; dataObject is
                                // optional.
                                string memberOf = eleCurrent.GetAttribute("memberOf");
                                if (memberOf.Length <= 0)
                                    throw new ObtaLioException("Cannot find getUserNameFromData - memberOf attribute.", "XMRPW03");
                                membership.MemberOf = memberOf;

                                string select = eleCurrent.GetAttribute("select");
                                if (select.Length <= 0)
                                    throw new ObtaLioException("Cannot find getUserNameFromData - select attribute.", "XMRPW04");
                                membership.Select = select;

                                string dataObject = eleCurrent.GetAttribute("dataObject");
                                if (dataObject.Length > 0)
                                    membership.DataObject = dataObject;

                                membershipList.Add(membership);
                            }
                            else if (eleCurrent.Name.Equals(userNamePath))
                            {
                                Entity.Membership membership = new Entity.Membership();
                                membership.Type = Entity.Membership.UserName;
                                
                                // userName and group require memberOf and name. They share the
                                // codes used for getUserNameFromData: XMRPW03 for memberOf and
                                // XMRPW04 for the second attribute.
                                string memberOf = eleCurrent.GetAttribute("memberOf");
                                if (memberOf.Length <= 0)
                                    throw new ObtaLioException("Cannot find userName - memberOf attribute.", "XMRPW03");
                                membership.MemberOf = memberOf;

                                string Name = eleCurrent.GetAttribute("name");
                                if (Name.Length <= 0)
                                    throw new ObtaLioException("Cannot find userName - name attribute.", "XMRPW04");
                                // The name attribute may list several names separated by
                                // semicolons.
                                membership.NameList = parseNameList(Name);

                                membershipList.Add(membership);
                            }
                            else if (eleCurrent.Name.Equals(groupPath))
                            {
                                Entity.Membership membership = new Entity.Membership();
                                membership.Type = Entity.Membership.Group;
                            
                                string memberOf = eleCurrent.GetAttribute("memberOf");
                                if (memberOf.Length <= 0)
                                    throw new ObtaLioException("Cannot find group - memberOf attribute.", "XMRPW03");
                                membership.MemberOf = memberOf;

                                string Name = eleCurrent.GetAttribute("name");
                                if (Name.Length <= 0)
                                    throw new ObtaLioException("Cannot find group - name attribute.", "XMRPW04");
                                membership.NameList = parseNameList(Name);

                                membershipList.Add(membership);    
                            }
                        }
                    }

                }
#endregion

                // The lists are assigned only after all parsing succeeds, so an exception leaves
                // manifest.Roles as it was.
                apiRoles.RoleList = roleList;
				apiRoles.MembershipList = membershipList;
				manifest.Roles = apiRoles;
			}
		}

        public static System.Collections.ArrayList parseNameList(string names)
        {
            System.Collections.ArrayList nameList = new System.Collections.ArrayList();
            // Tokens are trimmed and empty ones are dropped: " a; b ;;c" gives a, b, c, and an
            // empty string gives an empty list.
            Service.Util.StringTokenizer st = new Service.Util.StringTokenizer(names, ";");
            while (st.HasMoreTokens())
            {
                string name = st.NextToken().Trim();
                if (name.Length > 0)
                    nameList.Add(name);
            }
            return nameList;
        }
	}
}
