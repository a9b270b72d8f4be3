/*
 * Connects a hook object to a form through reflection and then answers the hook's requests from
 * that form. For each name in a fixed list, the constructor finds an instance event with that name
 * on the hook object and subscribes the public method of this class that has the same name. When
 * an event is missing, it only logs the name. After all subscriptions it invokes the hook's public
 * `InitProxy`. The handlers read the form's documents, manifest and namespace resolver, and they
 * read the parameters table through the static key strings. Some handlers write back into the
 * form's alert list, selected node and field error list, or they run an XmlToEdit action.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
    /// <summary>
    /// This class dynamically creates EventSink-
    /// enabled item on a container content page.
    /// </summary>
    internal class XmlFormHostItemContainer
    {
        /// <summary>
        /// Keys into the parameters table. The getter handlers below look up their values under
        /// these keys.
        /// </summary>
        public static string XmlEventSender = "XmlEventSender";
        public static string XmlEventSite = "XmlEventSite";
        public static string XmlEventNewValue = "XmlEventNewValue";
        public static string XmlEventOldValue = "XmlEventOldValue";
        public static string ClickedEventControlId = "ClickedEventControlId";
        public static string ClickedEventSource = "ClickedEventSource";
        public static string XmlValidatingEventSite = "XmlValidatingEventSite";

        Form _form;
        Object _object;
        Hashtable _parameters;
        /// <summary>
        /// Filled on the first `_OnGetXmlEventSender` call. Later calls return this same navigator,
        /// including wherever its position has been moved.
        /// </summary>
        XPathNavigator _xmlEventSenderNavigator;
        XPathNavigator _xmlValidatingSenderNavigator;

        public XmlFormHostItemContainer(Form form, 
            Object hookObject, Hashtable parameters)
        {
            _form = form;
            _object = hookObject;
            _parameters = parameters;

            // Each name must be both an event name on the hook object and a method name on this
            // class. `CreateDelegate` binds by that method name.
            EmitDelegate("_OnCreateDataSourceNavigator");                                     
            EmitDelegate("_OnGetNamespaceManager");
            EmitDelegate("_OnGetDataObjectNames");
            EmitDelegate("_OnGetXmlEventSender");
            EmitDelegate("_OnGetXmlEventSite");
            EmitDelegate("_OnAlert");
            EmitDelegate("_OnGetClickedEventControlId");
            EmitDelegate("_OnGetClickedEventSource");
            EmitDelegate("_OnExecuteAction");
            EmitDelegate("_OnSelectNodes");
            EmitDelegate("_OnGetXmlEventNewValue");
            EmitDelegate("_OnGetXmlEventOldValue");
            EmitDelegate("_OnGetXmlValidatingEventSite");
            EmitDelegate("_OnReportError");
            
            // `GetMethod(string)` only finds a public method. It is invoked with no arguments,
            // after every subscription above is in place.
            Type type = _object.GetType();
            MethodInfo method = type.GetMethod("InitProxy");
            method.Invoke(_object, null);
        }

        /// <summary>
        /// Event lookup includes non-public instance events. The handler is bound to this
        /// instance's method of the same name, so its signature must match the event's delegate
        /// type. A missing event is only logged and construction continues.
        /// </summary>
        private void EmitDelegate(string eventMethodName)
        {
            BindingFlags bindingAttributes = BindingFlags.Instance 
                | BindingFlags.Public | BindingFlags.NonPublic;
            EventInfo ev = _object.GetType().GetEvent(eventMethodName, bindingAttributes);
            if (ev != null)
            {  
                Delegate del = Delegate.CreateDelegate(
                    ev.EventHandlerType, this, eventMethodName);
                ev.AddEventHandler(_object, del);
            }
            else
            {
                FileLog.log("Cannot find the event " 
                    + eventMethodName
                    + " on "
                    + _object.GetType().FullName);
            }
        }

        /// <summary>
        /// An empty name returns a navigator over the main form document. Any other name is looked
        /// up in `DataTable`, and a missing entry or one that is not an `XmlDocument` gives null.
        /// </summary>
        public XPathNavigator _OnCreateDataSourceNavigator(string name)
        {
            if( name.Equals("") )
            {
                return _form.XmlDoc.CreateNavigator();
            }

            XmlDocument dataDoc = _form.DataTable[name]
                as XmlDocument;
            if (dataDoc != null)
            {
                return dataDoc.CreateNavigator();
            }
            return null;
        }

        public XmlNamespaceManager _OnGetNamespaceManager()
        {
            return _form.XmlNsResolver;
        }

        public object _OnGetXmlEventSender()
        {
            if( _xmlEventSenderNavigator == null )
            {
                XmlNode xmlEventSender = _parameters
                   [XmlEventSender] as XmlNode;                       
                _xmlEventSenderNavigator = xmlEventSender.CreateNavigator();
            }
            return _xmlEventSenderNavigator;
        }

        /// <summary>
        /// Unlike the sender getter, this builds a new navigator on every call.
        /// </summary>
        public XPathNavigator _OnGetXmlEventSite()
        {            
            XmlNode xmlEventSite = _parameters
                [XmlEventSite] as XmlNode;    
            return xmlEventSite.CreateNavigator(); 
        }

        public string[] _OnGetDataObjectNames()
        {
            // The array is sized from the data object count and filled in list order, so index i
            // holds the i-th data object's name.
            string[] nameList = new string[_form
                .Manifest.DataObjectList.Count];
            int nameIndex = 0;
            foreach(DataObject dataObject 
                in _form.Manifest.DataObjectList)
            {
                nameList[nameIndex] = dataObject.Name;
                nameIndex++;
            }
            return nameList;
        }

        public void _OnAlert(string message)
        {
            // While `DisableAction` is set, alerts are dropped without notice. Otherwise they are
            // queued on `ModalMessageList`.
            if (_form.DisableAction)
            {
                return;
            }

            _form.ModalMessageList.Add(message);
        }

        public string _OnGetClickedEventControlId()
        {
            return _parameters[ClickedEventControlId] as string;
        }

        public XPathNavigator _OnGetClickedEventSource()
        {
            XmlNode clickedEventSender = _parameters
                [ClickedEventSource] as XmlNode;               
            return clickedEventSender.CreateNavigator();
        }

        public void _OnExecuteAction(string actionType, string xmlToEditName)
        {
            // `buildFormView` in `FormManager` sets `IsDomReadonly` before `OnValidate`, so a call
            // made from that point on ends here.
            if( _form.IsDomReadonly )
            {
                throw new ObtaLioException(
                    "ObtaLio Service cannot update the data, because the form is currently read-only.", 
                    "View.ExecuteAction");
            }

            // The name is checked against the current view only when a `ViewId` is set and the
            // manifest has that view. Otherwise the action runs unchecked.
            if( _form.ViewId != null ){
				View view = _form.Manifest.getView(_form.ViewId);
				if(view != null)
				{
					XmlToEdit xmlToEdit = XmlToEditUtil
						.findXmlToEditInView(_form, 
						xmlToEditName, view.Name);
					if( xmlToEdit == null )
					{
						throw new ObtaLioException(
							"The specified varXmlToEdit value for the View.ExecuteAction call is not valid.", "VOEX02");
					}
				}
			}
            
            // The context id array is derived from the form's current state rather than taken from
            // request parameters, unlike the posted XmlToEdit command in `FormManager`.
            string contextIdArray = XmlToEditUtil.buildContextIdArray(_form);

            BravoRo.Service.Worker.
                XmlXmlToEditWorker.doXmlToEditAction(_form, 
                    xmlToEditName, 
                    actionType, 
                    contextIdArray);
        }

		public void _OnSelectNodes(XPathNavigator startNode)
		{
			// `Select(".")` returns an iterator positioned before the context node, and `MoveNext`
			// moves onto it. The cast to `IHasXmlNode` only works for navigators built over an
			// `XmlNode` or `XmlDocument`.
			XPathNodeIterator navigator = startNode.Select(".");
			navigator.MoveNext();

			XmlNode selectNode = ((IHasXmlNode)navigator.Current).GetNode();
			_form.SelectNode = selectNode;
        }
   
		public string _OnGetXmlEventNewValue()
		{
			return _parameters[XmlEventNewValue] as string;
		}
		public string _OnGetXmlEventOldValue()
		{
			return _parameters[XmlEventOldValue] as string;
		}

		public XPathNavigator _OnGetXmlValidatingEventSite()
		{
			XmlNode xmlValidatingEventSite = _parameters
				[XmlValidatingEventSite] as XmlNode;    
			return xmlValidatingEventSite.CreateNavigator();
        }

		public void _OnReportError(XPathNavigator node, string message)
		{
			// The node is resolved the same way as in `_OnSelectNodes`, then recorded as a
			// `ProgramError` field error that carries the node's id from `DOMUtil.getNodeJetId`.
			XPathNodeIterator navigator = node.Select(".");
			navigator.MoveNext();

			XmlNode xmlNode = ((IHasXmlNode)navigator.Current).GetNode();
			FieldError fe = new FieldError(
				FieldError.ProgramError,
				xmlNode, 
				DOMUtil.getNodeJetId(xmlNode), 
				message);
			_form.FieldErrorList.Add(fe);
		}
    }
}
