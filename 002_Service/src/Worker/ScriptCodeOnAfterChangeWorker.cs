/*
 * Runs a form script's OnAfterChange handler for a changed node. A value node is reported once,
 * with its text as the site and the old field value from FormUtil; an object node is reported for
 * each descendant element and attribute and then for itself. Each report finds the handler object
 * for the path, runs its _OnAfterChange procedure with a DataDOMEvent, and records nodes the
 * script changes through an MDSMonitor that lives for that one call.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using MSScriptControl;

using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
	//called for each OnAfterChange screen event
	internal class ScriptCodeOnAfterChangeWorker
	{
		public static void OnAfterChange(Form form, String path, XmlNode xmlChangedNode, String operation, bool isValueNode)
		{
			ScriptSource scriptSource=form.Manifest.ScriptSource;
			if(scriptSource==null) return;

			if(isValueNode)		//value node( text() and attribute )		
			{
				form.SelectNode=xmlChangedNode;
				XmlNode xmlSiteNode=null;

				if(xmlChangedNode is XmlElement)
				{
					// An element's first text child becomes the site; an element without one is
					// used itself.
					XmlText xmlText=(XmlText)xmlChangedNode.SelectSingleNode("text()");
					if(xmlText !=null) xmlSiteNode=xmlText;
					else xmlSiteNode=xmlChangedNode;
				}
				if(xmlChangedNode is XmlAttribute)
				{
					// An attribute is replaced by a new text node holding a copy of its value, not
					// attached to the document.
					XmlText xmlText=form.XmlDoc.CreateTextNode(((XmlAttribute)xmlChangedNode).Value);
					xmlSiteNode=xmlText;
				}	
				if(xmlSiteNode==null) xmlSiteNode=xmlChangedNode;

				string oldValue=FormUtil.getChangedFieldOldValue(form);
				OnNodeAfterChange(form, scriptSource, path, xmlChangedNode, xmlSiteNode, operation, oldValue);
			}
			else  //object node( field )
			{
				if(xmlChangedNode is XmlElement)
				{
					XmlElement xmlElement=(XmlElement)xmlChangedNode;
					onChildrenAfterChange(form, scriptSource, xmlElement, path, xmlElement, operation);
				}

				OnNodeAfterChange(form, scriptSource, path, xmlChangedNode, xmlChangedNode, operation, "");
			}
		}

		//onChildrenAfterChange
		private static void onChildrenAfterChange(Form form, ScriptSource scriptSource,  
			XmlElement siteElement, String parentPath, XmlElement parentElement, String operation)
		{
			foreach(XmlNode node in parentElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					XmlElement element=(XmlElement)node;
					// Paths extend the parent path: /my:root with element my:a gives /my:root/my:a
					// and with attribute id gives /my:root/@id; elements are visited depth first
					// before the parent's attributes.
					String path=parentPath+"/"+element.Name;
					// Each descendant is passed as the site and the changed root element as the
					// source, with an empty old value.
					OnNodeAfterChange(form, scriptSource, path, element, siteElement, operation, "");
					onChildrenAfterChange(form, scriptSource, siteElement, path, element, operation);
				}
			}

			foreach(XmlAttribute attr in parentElement.Attributes)
			{
				String path=parentPath+"/@"+attr.Name;
				OnNodeAfterChange(form, scriptSource, path, attr, siteElement, operation, "");
			}
		}

		//OnNodeAfterChange
		private static void OnNodeAfterChange(Form form, ScriptSource scriptSource, String path, XmlNode xmlSiteNode, XmlNode xmlSourceNode, String operation, String oldValue)
		{
			// Created before the handler lookup, so its handlers are attached for the whole call
			// and detached in finally, even on early return or error.
			MDSMonitor mdsMonitor = new MDSMonitor(form);
			Procedure procedure=null;

			try
			{
				if(form.ScriptControlContext==null)	ScriptControlContext.buildContext(scriptSource, form);
				ScriptControl scriptControl=form.ScriptControlContext.ScriptControl;

				String objectName=ScriptCodeUtil.findHandlerObjectName(form.Manifest, path);
				if(objectName !=null)
				{	
					procedure=ScriptCodeUtil.findProcedure(scriptControl.Procedures,objectName+ "_OnAfterChange");
					if(procedure !=null)
					{	
						// FormUtil.checkAfterChangeTable can cancel the call for this site node;
						// the finally block still stops the monitor.
						if(!FormUtil.checkAfterChangeTable(form, xmlSiteNode))	return;
				
						form.Logger.LogUpdate(null);

						XDocument xDocument=form.ScriptControlContext.XDocument;
						DataDOMEvent dataDOMEvent=new DataDOMEvent(xDocument, form);
						dataDOMEvent.OldValue=oldValue;
						dataDOMEvent.NewValue=DOMUtil.getNodeValue(xmlSiteNode);
						dataDOMEvent.Site=XMLNode.createXMLNode(form, xmlSiteNode, form.XmlNsResolver);
						dataDOMEvent.Source=XMLNode.createXMLNode(form, xmlSourceNode, form.XmlNsResolver);
						dataDOMEvent.Operation=operation;
						dataDOMEvent.MatchExpression=path;
		
						Object[] arguments=new Object[]{dataDOMEvent};			
						scriptControl.Run(procedure.Name, ref arguments);
					}	
				}
			}
			catch(Exception ex)
			{
				string title="OnAfterChange";
				if(procedure !=null) title=procedure.Name;

				// Script errors are not rethrown; they are attached to the form under the
				// procedure name, or OnAfterChange if no procedure was found.
				FormUtil.addInnerExceptionMassage(form, title, ex);
			}
			finally
			{
				mdsMonitor.Stop();
			}
		}
	}
}
