/*
 * Describes one calculated field read from a form manifest: a target path, its node name, an
 * expression, a refresh value, an optional QueryXslt and a list of other calculated fields linked
 * to it. checkTargetSelf must run after Expression is set, because isRelatedNode uses the
 * IsTargetSelf flag it sets to choose which string to search.
 */
using System;
using System.Collections;

using BravoRo.Service.Util;
using BravoRo.Service.XPath;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for CalculatedField.
	/// </summary>
	public class CalculatedField
	{
		public static readonly String OnChange = "onChange";
		public static readonly String OnInit = "onInit";

		private String target;
		public String Target
		{
			get{return target;}
			set{target = value;}
		}

		private String targetNodeName;
		public String TargetNodeName
		{
			get{return targetNodeName;}
			set{targetNodeName = value;}
		}

		private String expression;
		public String Expression
		{
			get{return expression;}
			set{expression = value;}
		}

        private String refresh;
		public String Refresh
		{
			get{return refresh;}
            set { refresh = value; }
		}

		private QueryXslt queryXslt;
		public QueryXslt QueryXslt
		{
			get {return queryXslt;}
			set {queryXslt = value;}
		}

		private ArrayList linkList;
		public ArrayList LinkList
		{
			get {return linkList;}
			set {linkList = value;}
		}

		private bool isTargetSelf;
		public bool IsTargetSelf
		{
			get {return isTargetSelf;}
			set {isTargetSelf = value;}
		}

		/// <summary>
		/// Despite its name, this tests only Target. It returns true when Target ends with any name
		/// in the manifest's refresh-default-value list or in the configuration's OpenXml
		/// calculated-target list. A null Target or null lists give false.
		/// </summary>
		public bool exprContainsNameTest(Form form)
		{
			if(form.Manifest.RefreshDefalutValueNodeNameList != null)
			{
				foreach(String templateNodeName in form.Manifest.RefreshDefalutValueNodeNameList)
				{
					if(Target != null && Target.EndsWith(templateNodeName))
					{
						return true;
					}
				}
			}

			ArrayList oto = form.Manifest.FormConfiguration.OpenXmlCalculatedFieldTargetNodeList;
			if(oto != null)
			{
				foreach(String calculatedTargetNodeName in oto)
				{
					if(Target != null && Target.EndsWith(calculatedTargetNodeName))
					{
						return true;
					}
				}
			}

			return false;
		}

        /// <summary>
        /// The flag is only ever set, never cleared, so calling this again after Expression changes
        /// cannot reset it.
        /// </summary>
        public void checkTargetSelf() 
        {
            if (TokenChecker.containsDot(Expression))
            {
                IsTargetSelf = true;
            }
        }

        /// <summary>
        /// A self-targeting field is matched on its Target path; any other field is matched on the
        /// nodes its Expression mentions.
        /// </summary>
        public bool isRelatedNode(String nodeName)
        {
            if(IsTargetSelf)
            {
                if(ExpressionUtil.exprContainingNode(Target, nodeName))
                {
                    return true;
                }
            }
            else
            {
                if(ExpressionUtil.exprContainingNode(Expression, nodeName))
                {
                    return true;
                }
            }
            return false;
        }
	}
}
