/*
 * Fires a form template's managed-code OnSwitchView handler through reflection. It first builds
 * the code model, then makes the XDocument, Application and DocEvent wrappers. It calls _Startup,
 * then the handler, then _Shutdown.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using System.Reflection;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using Util = BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class ManagedCodeOnSwitchViewWorker
    {
        public static void OnSwitchView(Form form)
        {
            // check has managed code
            if ((form.Manifest.ManagedAssembly == null) || (form.Manifest.ManagedAssembly.ModelType == null))
            {
                // Forms without a managed assembly or model type have no handler to call.
                return;
            }

            // create model if it is necessary
            ManagedCodeUtil.createModel(form);

            // find method
            Object model = form.ManagedCodeModel;
            MethodInfo switchViewEvent = ManagedCodeUtil.findMethod(model, InfoPathEventType.OnSwitchView);
            if (switchViewEvent == null)
            {
                // A model with no OnSwitchView method is skipped before any wrappers are built or
                // the logger is touched.
                return;
            }

            form.Logger.LogUpdate(null);

            // start up
            ManagedCode.XDocument xDocument = new ManagedCode.XDocument(form);
            ManagedCode.Application app = new ManagedCode.Application(form);
            ManagedCode.DocEvent docEvent = new ManagedCode.DocEvent(xDocument);
            // The calls must run in this order, because the model receives its app and document in
            // _Startup before the event fires.
            try
            {
                // start up
                MethodInfo startup = ManagedCodeUtil.findMethod(model, "_Startup");
                // Invoke passes the arguments in order, so _Startup receives (app, xDocument).
                startup.Invoke(model, new object[] { app, xDocument });
                // fire event
                switchViewEvent.Invoke(model, new object[] { docEvent });
                // shut down
                MethodInfo shutdown = ManagedCodeUtil.findMethod(model, "_Shutdown");
                shutdown.Invoke(model, new object[] { });
            }
            catch (Exception ex )
            {
                // Reflection wraps errors thrown inside invoked methods. Each failure is recorded
                // on the form under the handler's method name and is not rethrown.
                FormUtil.addInnerExceptionMassage(form, switchViewEvent.Name, ex);
            }
        }
    }
}
