/*
 * Delivers the documents of a merge to the model's merge handler. Only forms whose managed
 * assembly has a ModelType take part. Otherwise, or when no OnMergeRequest handler exists, nothing
 * happens. _Startup runs once, then the handler once for each XML string in xmlList, then
 * _Shutdown once at the end.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
    class ManagedCodeOnMergeRequestWorker
    {
        public static void OnMergeRequest(Entity.Form form, ArrayList xmlList)
        {            
            if (form.Manifest.ManagedAssembly == null)
                return; // no .net code            
            if (form.Manifest.ManagedAssembly.ModelType == null)
                return; // it is VBA project

			// build object if not exist
            ManagedCodeUtil.createModel(form);
            object model = form.ManagedCodeModel;
                                
            MethodInfo methodInfo = ManagedCodeUtil.findMethod(model, InfoPathEventType.OnMergeRequest);
            if (methodInfo == null)
                return; // no merge handler

            ManagedCode.XDocument document = new ManagedCode.XDocument(form);
            ManagedCode.Application application = new ManagedCode.Application(form);
            
            // Any failure stops the remaining documents, skips _Shutdown, and is recorded under
            // the handler's name. This includes LoadXml rejecting a string that is not well-formed
            // XML.
            try
            {               
                // startUp code
                MethodInfo startupInfo = ManagedCodeUtil.findMethod(model, "_Startup");
                startupInfo.Invoke(model, new object[] { application, document });

                // Execute the handler for each merged document
                int index = 0;
                // Each string is parsed into its own XmlDocument with its own NamespaceResolver,
                // so each event carries only that document. Count is the list size and Index is
                // zero-based: three strings give Index 0, 1 and 2, each with Count 3.
                foreach (string xmlSrc in xmlList)
                {
                    XmlDocument domBuf = new XmlDocument();
                    domBuf.LoadXml(xmlSrc);

                    NamespaceResolver nsResolver = new NamespaceResolver(domBuf);
                    ManagedCode.XMLDocument xmlDocument = new ManagedCode.XMLDocument(form, domBuf, nsResolver);

                    ManagedCode.MergeEvent evt = new ManagedCode.MergeEvent(document, xmlDocument);

                    evt.Count = xmlList.Count;
                    evt.Index = index;
                    methodInfo.Invoke(model, new object[] { evt });    
                    
                    index++;
                }
                
                // shutDown  
                {
                    MethodInfo ShutDown = ManagedCodeUtil.findMethod(model, "_Shutdown");
                    ShutDown.Invoke(model, new object[] { });
                }
            }
            catch (System.Exception e)
            {
                FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
        }
    }
}
