/*
 * Records which nodes of a form's XML document change while it is alive: the constructor
 * subscribes to the document's changed, inserted and removed events, each handler passes the
 * affected node to FormUtil.addUpdatedNodeId, and Stop detaches all three handlers. Recording
 * starts on construction, so a caller creates it just before the code whose edits should be
 * recorded and calls Stop afterwards.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	//it is to capture changedNode by XMLDOM
	internal class MDSMonitor 
	{
		private Form _form;

		public MDSMonitor(Form form)
		{
			_form=form;

			_form.XmlDoc.NodeChanged += new XmlNodeChangedEventHandler(XmlDoc_NodeChanged);
			_form.XmlDoc.NodeInserted += new XmlNodeChangedEventHandler(XmlDoc_NodeInserted);
			_form.XmlDoc.NodeRemoved += new XmlNodeChangedEventHandler(XmlDoc_NodeRemoved);
		}

		private void XmlDoc_NodeChanged(object sender, XmlNodeChangedEventArgs e)
		{
			bool isJetId=false;
			// Changes to the JetConstant.JetId attribute are not recorded; every other attribute
			// or element change is.
			if(e.Node is XmlAttribute && e.Node.Name.Equals(JetConstant.JetId)) isJetId=true;
			if(!isJetId)
			{
				// A text node is recorded as its parent element, and a text node without a parent
				// is dropped.
				if(e.Node is XmlText)
				{
					if(e.Node.ParentNode !=null)
					{
						FormUtil.addUpdatedNodeId(_form, e.Node.ParentNode);
					}
				}
				else FormUtil.addUpdatedNodeId(_form, e.Node);
			}
		}

		private void XmlDoc_NodeInserted(object sender, XmlNodeChangedEventArgs e)
		{
			bool isJetId=false;
			if(e.Node is XmlAttribute && e.Node.Name.Equals(JetConstant.JetId)) isJetId=true;
			if(!isJetId)
			{
				if(e.Node is XmlText)
				{
					if(e.Node.ParentNode !=null)
					{
						FormUtil.addUpdatedNodeId(_form, e.Node.ParentNode);
					}
				}
				else FormUtil.addUpdatedNodeId(_form, e.Node);
			}
		}

		private void XmlDoc_NodeRemoved(object sender, XmlNodeChangedEventArgs e)
		{
			bool isJetId=false;
			if(e.Node is XmlAttribute && e.Node.Name.Equals(JetConstant.JetId)) isJetId=true;
			if(!isJetId)
			{
				if(e.Node is XmlText)
				{
					// A removed text node no longer has a parent, so the former parent comes from
					// e.OldParent.
					if(e.OldParent !=null)
					{
						FormUtil.addUpdatedNodeId(_form, e.OldParent);
					}
				}
				else FormUtil.addUpdatedNodeId(_form, e.Node);
			}
		}

		public void Stop()
		{
			// Removing a new delegate for the same instance method detaches the handler added in
			// the constructor, because delegate equality compares target and method.
			_form.XmlDoc.NodeChanged -= new XmlNodeChangedEventHandler(XmlDoc_NodeChanged);
			_form.XmlDoc.NodeInserted -= new XmlNodeChangedEventHandler(XmlDoc_NodeInserted);
			_form.XmlDoc.NodeRemoved -= new XmlNodeChangedEventHandler(XmlDoc_NodeRemoved);
		}
	}
}
