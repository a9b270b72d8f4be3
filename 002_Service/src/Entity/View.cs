/*
 * Carries everything parsed for one form view: its XML document, namespace prefixes and resolver,
 * transform and print settings, rule buttons, expression bindings, context menu and master/detail
 * link data. The class has only fields and accessors, and other code fills it. For example,
 * XSNViewParseMasterDetialWorker.parseMasterDetial reads Doc, XdPrefix and NsResolver, then writes
 * MasterNameList and MasterLinkTable. Every reference-type field except sdsInView starts null, so
 * readers must expect null until the matching setter has run.
 */
using System;
using System.Collections;
using System.Xml;

using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
	public class View
	{
		private string name;
		private string caption;
        private string printView;
        private string transform;
		private XmlDocument doc;
		private CABFile cabFile;

		/// <summary>
		/// XdPrefix is joined to attribute names such as masterName through
		/// NamespaceUtil.toFullName; a null or empty prefix yields unprefixed names.
		/// </summary>
		private string xdPrefix;
		private string xslPrefix;
		private string xdExtensionPrefix;
		private NamespaceResolver nsResolver;	
		private string viewWidth;
		private string id;
		private bool showMenuItem;

		/// <summary>
		/// Created together with the view and exposed without a setter, so SDSInView never returns
		/// null and callers change this one instance in place.
		/// </summary>
		private SDSInView sdsInView = new SDSInView();

		/// <summary>
		/// Distinct masterName values in first-seen order, as set by the master/detail parser.
		/// </summary>
		private ArrayList masterNameList;
		/// <summary>
		/// Maps each control's CtrlId value to its linkedToMaster value.
		/// </summary>
		private Hashtable masterLinkTable;

		private Manifest manifest;

		private ArrayList ruleButtonList;
		private bool isReadonly;
		private bool isPrintView;
        
		private XCTransform xslt;
        private ArrayList exprBindingList;
		private Menu contextMenu;
		private string contextMenuHtml;
        private string printHeader;
        private string printFooter;
        /// <summary>
        /// Portrait defaults to true. The four margins start at -1 instead of 0, so an unset margin
        /// can be told apart from an explicit zero margin.
        /// </summary>
        private bool portrait = true;
        private double topMargin = -1;
        private double leftMargin = -1;
        private double bottomMargin = -1;
        private double rightMargin = -1;
		public Manifest Manifest
		{
			get
			{
				return manifest;
			}
			set
			{
				manifest = value;
			}
		}
		public  ArrayList MasterNameList
		{
			get
			{
				return masterNameList;
			}
			set
			{
				masterNameList = value;
			}
		}
		public Hashtable MasterLinkTable
		{
			get
			{
				return masterLinkTable;
			}
			set
			{
				masterLinkTable = value;
			}
		}
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}

		public NamespaceResolver NsResolver
		{
			get
			{
				return nsResolver;
			}
			set
			{
				nsResolver = value;
			}
		}
		public string ViewWidth
		{
			get
			{
				return viewWidth;
			}
			set
			{
				viewWidth = value;
			}
		}
		public string XslPrefix
		{
			get
			{
				return xslPrefix;
			}
			set
			{
				xslPrefix = value;
			}
		}
		public string XdPrefix
		{
			get
			{
				return xdPrefix;
			}
			set
			{
				xdPrefix = value;
			}
		}
		public string XdExtensionPrefix
		{
			get
			{
				return xdExtensionPrefix;
			}
			set
			{
				xdExtensionPrefix = value;
			}
		}		
		public CABFile CabFile
		{
			get
			{
				return cabFile;
			}
			set
			{
				cabFile = value;
			}
		}
		public String Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
        public String Transform
		{
			get
			{
                return transform;
			}
			set
			{
                transform = value;
			}
		}
		public bool ShowMenuItem
		{
			get
			{
				return showMenuItem;
			}
			set
			{
				showMenuItem = value;
			}
		}
		public XmlDocument Doc
		{
			get
			{
				return doc;
			}
			set
			{
				doc = value;
			}
		}
		public ArrayList RuleButtonList
		{
			get
			{
				return ruleButtonList;
			}
			set
			{
				ruleButtonList = value;
			}
		}

		public string PrintView
		{
			get
			{
				return printView;
			}
			set
			{
				printView = value;
			}
		}
		public bool IsReadonly
		{
			get
			{
				return isReadonly;
			}
			set
			{
				isReadonly = value;
			}
		}
		public bool IsPrintView
		{
			get
			{
				return isPrintView;
			}
			set
			{
				isPrintView = value;
			}
		}
		public string PrintHeader
		{
			get
			{
				return printHeader;
			}
			set
			{
				printHeader = value;
			}
		}
		public string PrintFooter
		{
			get
			{
				return printFooter;
			}
			set
			{
				printFooter = value;
			}
		}
        public bool Portrait
        {
            get { return portrait; }
            set { portrait = value; }
        }

        public double TopMargin
        {
            get { return topMargin; }
            set { topMargin = value; }
        }

        public double LeftMargin
        {
            get { return leftMargin; }
            set { leftMargin = value; }
        }

        public double BottomMargin
        {
            get { return bottomMargin; }
            set { bottomMargin = value; }
        }

        public double RightMargin
        {
            get { return rightMargin; }
            set { rightMargin = value; }
        }

        public ArrayList ExprBindingList
		{
			get{ return exprBindingList;}
			set{ exprBindingList = value;}
		}
		public SDSInView SDSInView
		{
			get
			{
				return sdsInView;
			}
		}
		
		public XCTransform Xslt
		{
			get
			{
				return xslt;
			}
			set
			{
				xslt = value;
			}
		}
		public Menu ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{
				contextMenu = value;
			}
		}
		public string ContextMenuHtml
		{
			get
			{
				return contextMenuHtml;
			}
			set
			{
				contextMenuHtml = value;
			}
		}	
	}
}
