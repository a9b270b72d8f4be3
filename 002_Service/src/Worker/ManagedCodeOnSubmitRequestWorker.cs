/*
 * Runs the form's managed-code OnSubmitRequest handler and reports whether submission may
 * continue. The model's _Startup, the handler and _Shutdown are invoked in that order, with
 * wrapper objects around the form. It returns false when there is no model type or handler, when
 * the handler sets the event's ReturnStatus false, or when any invoked call throws.
 */
using System;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Reflection;

namespace BravoRo.Service.Worker
{
    class ManagedCodeOnSubmitRequestWorker
    {
       
        public static Boolean OnSubmitRequest(Form form)
        {
            if (form.Manifest.ManagedAssembly == null || form.Manifest.ManagedAssembly.ModelType == null) return false;

            ManagedCodeUtil.createModel(form);
            Object model = form.ManagedCodeModel;
            MethodInfo submitMethod = ManagedCodeUtil.findMethod(model, Microsoft.Office.Interop.InfoPath.SemiTrust.InfoPathEventType.infopathEventType_OnSubmitRequest);
            if (submitMethod == null) return false;


            BravoRo.Service.ManagedCode.XDocument docx = new ManagedCode.XDocument(form);
            BravoRo.Service.ManagedCode.Application appx = new ManagedCode.Application(form);
            ManagedCode.DocReturnEvent eventx = new ManagedCode.DocReturnEvent(docx);
           
            try
            {
                MethodInfo startUpMethod = ManagedCodeUtil.findMethod(model, "_Startup");
                startUpMethod.Invoke(model, new object[] { appx, docx });
                
                // The handler signals refusal through eventx.ReturnStatus, which is read after
                // _Shutdown.
                submitMethod.Invoke(model, new object[] { eventx });

                MethodInfo shutDownMethod = ManagedCodeUtil.findMethod(model, "_Shutdown");
                shutDownMethod.Invoke(model,new Object[]{});             

                if (!eventx.ReturnStatus)
                {
                    form.ModalMessageList.Add(MessageUtil.OnSubmitRequestFailed());
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                FormUtil.addInnerExceptionMassage(form, submitMethod.Name, e);
                return false;
            }
        }
    }
}
