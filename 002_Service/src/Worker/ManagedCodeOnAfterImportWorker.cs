/*
 * Runs a form's managed-code OnAfterImport handler by reflection when the manifest names a managed
 * assembly with a model type and the model defines that handler. It builds the model on the form,
 * wraps the form in XDocument, Application and DocEvent objects, and calls _Startup, the handler
 * and _Shutdown in that order.
 */
using System;
using System.Reflection;
using BravoRo.Service.Entity;

using BravoRo.Service.Util;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
    internal class ManagedCodeOnAfterImportWorker
    {
        public static void OnAfterImport(Form form)
        {
            if(form.Manifest.ManagedAssembly==null || form.Manifest.ManagedAssembly.ModelType==null)
            {
                return;
            }
            ManagedCodeUtil.createModel(form);

            object model=form.ManagedCodeModel;

            MethodInfo onAfterImport=ManagedCodeUtil.findMethod(model, InfoPathEventType.OnAfterImport);
            if(onAfterImport==null)
            {
                return;
            }

            ManagedCode.XDocument xd=new ManagedCode.XDocument(form);
            ManagedCode.Application application2=new ManagedCode.Application(form);
            ManagedCode.DocEvent docEvt2=new ManagedCode.DocEvent(xd);

            // Any exception in the three calls is recorded on the form under the handler's name
            // instead of propagating; a failure in _Startup skips the handler, and a failure in
            // the handler skips _Shutdown.
            try
            {
                MethodInfo _startup2=ManagedCodeUtil.findMethod(model, "_Startup");
                _startup2.Invoke(model, new object[]{application2, xd});
                onAfterImport.Invoke(model, new object[]{docEvt2});
                MethodInfo _shutdown2=ManagedCodeUtil.findMethod(model, "_Shutdown");
                _shutdown2.Invoke(model, new object[]{});
            }catch(Exception e)
            {
                FormUtil.addInnerExceptionMassage(form, onAfterImport.Name, e);
            }
        }
    }
}
