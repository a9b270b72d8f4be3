/*
 * Lets a form's managed code supply the whole form XML at save time. It returns early unless three
 * things hold: the manifest has a managed assembly with a model type, FormSession has cached XML
 * for the form, and the model defines ObtaLioService_OnSaveForm. It then logs an update, calls
 * _Startup, that handler and _Shutdown by reflection, and stores the handler's returned
 * XmlDocument as form.WholeXmlDoc.
 */
using System;
using System.Reflection;
using BravoRo.Service.Entity;

using System.Xml;
using BravoRo.Service.Util;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
    internal class ManagedCodeOnSaveFormWorker
    {
        public static void OnSaveForm(Form form)
        {
            if(form.Manifest.ManagedAssembly==null || form.Manifest.ManagedAssembly.ModelType==null)
            {
                return;
            }
            if(!FormSession.hasCacheXml(form))
            {
                return;
            }
            ManagedCodeUtil.createModel(form);

            object model=form.ManagedCodeModel;

            MethodInfo methodOnSaveForm=ManagedCodeUtil.findMethod(model, "ObtaLioService_OnSaveForm");
            if(methodOnSaveForm==null)
            {
                return;
            }
            form.Logger.LogUpdate(null);

            ManagedCode.XDocument xDoc=new ManagedCode.XDocument(form);
            ManagedCode.Application application=new ManagedCode.Application(form);
            ManagedCode.DocReturnEvent docReturnEvent=new ManagedCode.DocReturnEvent(xDoc);

            try
            {
                MethodInfo _startup=ManagedCodeUtil.findMethod(model, "_Startup");
                _startup.Invoke(model, new object[]{application, xDoc});
                object ret=methodOnSaveForm.Invoke(model, new object[]{docReturnEvent});
                MethodInfo _shutdown=ManagedCodeUtil.findMethod(model, "_Shutdown");
                _shutdown.Invoke(model, new object[]{});

                // A return value that is not an XmlDocument throws InvalidCastException, caught
                // below; WholeXmlDoc is assigned only after all three calls, the cast and the id
                // removal succeed, so any failure keeps the previous document.
                XmlDocument newWholeXmlDoc=(XmlDocument)ret;

                // it is necessary to remove the internal xmlid
                DOMUtil.removeJetId(newWholeXmlDoc);
                form.WholeXmlDoc=newWholeXmlDoc;
            }catch(Exception e)
            {
                FormUtil.addInnerExceptionMassage(form, methodOnSaveForm.Name, e);
            }
        }
    }
}
