using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
	/// <summary>
	///This class is for DataDOM
	///DataDOM and code-behind share one dataDOM
	///So there is no need to pass dataDOM's event to code-behind
	///these event are for JetCalculateField, JetFormatField, JetRuleField
	/// </summary>
	public class XmlEventListener
	{
		private Form _form;

		/// <summary>
		/// The constructor does not subscribe. No event is handled until Start is called.
		/// </summary>
		public XmlEventListener(Form form)
		{
			_form=form;
		}
	
		#region event handler
		private void XmlDoc_NodeChanged(object sender, XmlNodeChangedEventArgs e)
		{
			if(isValidNode(e))
			{
				if(e.Node is XmlText)
				{
					if(e.Node.ParentNode !=null)
					{
						Handler(e.Node.ParentNode);
					}
				}
				else Handler(e.Node);
			}
		}

		private void XmlDoc_NodeInserted(object sender, XmlNodeChangedEventArgs e)
		{
			if(isValidNode(e))
			{
				if(e.Node is XmlText)
				{
					if(e.Node.ParentNode !=null)
					{
						Handler(e.Node.ParentNode);
					}
				}
				else Handler(e.Node);
			}
		}

		private void XmlDoc_NodeRemoved(object sender, XmlNodeChangedEventArgs e)
		{
			if(isValidNode(e))
			{
				if(e.Node is XmlText)
				{
					// A removed text node is already detached, so the element it left comes from
					// OldParent.
					if(e.OldParent !=null)
					{
						Handler(e.OldParent);
					}
				}
				else Handler(e.Node);
			}
		}

		//isValidNode
		private bool isValidNode(XmlNodeChangedEventArgs e)
		{
			//JetId is added,it should not fire event
			if(e.Node is XmlAttribute)
			{
				// Adding JetId attributes to nodes must not run calculations or rules.
				if(e.Node.Name.Equals(JetConstant.JetId)) return false;

				//don't let xmlns as trigger
				//infopath generate new xmlns for fields under "add new group" when validate node
				//xd:xctname="http://schemas.microsoft.com/office/infopath/2003/solutionDefinition/extensions/click"
				if(e.Node.NamespaceURI !=null && e.Node.NamespaceURI.Equals(JetConstant.URI_XMLNS)) return false;
			}

			// All non-attribute nodes, and attributes other than JetId and xmlns, are handled.
			return true;
		}


		//Handler
		private void Handler(XmlNode node)
		{
			// Detaching first keeps the changes the workers write into the document from
			// re-entering Handler. If a worker throws, Start is not reached and the listener stays
			// detached.
			Stop();
			// Calculated values are updated before the rules and the code-behind handler run on
			// the node.
			FormCalculatedFieldWorker.calculateValueNode(_form, node);
			FormRuleFieldWorker.runRule(_form, node);
			FormCodeDispatchWorker.OnValueNodeAfterChange(_form, node);
			Start();
		}

		#endregion

		#region operation
		public void Start()
		{
			// Each call adds another subscription, so calling Start twice without Stop handles
			// every event twice.
			_form.XmlDoc.NodeChanged += new XmlNodeChangedEventHandler(XmlDoc_NodeChanged);
			_form.XmlDoc.NodeInserted += new XmlNodeChangedEventHandler(XmlDoc_NodeInserted);
			_form.XmlDoc.NodeRemoved += new XmlNodeChangedEventHandler(XmlDoc_NodeRemoved);
		}

		public void Stop()
		{
			_form.XmlDoc.NodeChanged -= new XmlNodeChangedEventHandler(XmlDoc_NodeChanged);
			_form.XmlDoc.NodeInserted -= new XmlNodeChangedEventHandler(XmlDoc_NodeInserted);
			_form.XmlDoc.NodeRemoved -= new XmlNodeChangedEventHandler(XmlDoc_NodeRemoved);
		}
		#endregion
	}

}
