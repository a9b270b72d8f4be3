/*
 * Runs the managed-code OnVersionUpgrade handler for a form. It does nothing when the manifest has
 * no managed assembly or model type, or when the model has no such handler. Otherwise the model is
 * created on the form, and wrappers are built for the document, the application and a
 * version-upgrade event carrying docVersion. _Startup, the handler and _Shutdown are then invoked
 * by reflection in that order.
 */
using System;
using System.Xml.XPath;
using BravoRo.Service.Util;
using MSouce = Microsoft.Office.Interop;
using BravoRo.Service.Entity;
using System.Reflection;

namespace BravoRo.Service.Worker
{
    class ManagedCodeOnVersionUpgradeWorker
    {
        public static void OnVersionUpgrade(Form form, VersionCode docVersion)
        {
           if (form.Manifest.ManagedAssembly == null ||
               form.Manifest.ManagedAssembly.ModelType == null)
           {
               return;
           }

          Util.ManagedCodeUtil.createModel(form);
          object managedCodeModel = form.ManagedCodeModel;
       
          MethodInfo method = Util.ManagedCodeUtil.findMethod(managedCodeModel,
              Microsoft.Office.Interop.InfoPath.SemiTrust.InfoPathEventType.OnVersionUpgrade);
          if (method == null)
          {
              return;
          }

          ManagedCode.XDocument document = new ManagedCode.XDocument(form);
          ManagedCode.Application app = new ManagedCode.Application(form);
          ManagedCode.VersionUpgradeEvent eventObj = new ManagedCode.VersionUpgradeEvent(document, 
              form, docVersion);

           try
           {
               //Call method _Startup
               MethodInfo startUpMethod = Util.ManagedCodeUtil.findMethod(managedCodeModel, "_Startup");
               startUpMethod.Invoke(managedCodeModel,
                   new object[] { app, document });

               method.Invoke(managedCodeModel, new object[] { eventObj });

               MethodInfo shutDownMethod = Util.ManagedCodeUtil.findMethod(managedCodeModel, "_Shutdown");
               shutDownMethod.Invoke(managedCodeModel, new object[] { });



           }
           catch (Exception excp)
           {
               // Any exception from the three calls is reported through addInnerExceptionMassage
               // under the handler's name and is not rethrown. A failure in _Startup or in the
               // handler skips _Shutdown.
               FormUtil.addInnerExceptionMassage(form, method.Name, excp);
           }
        }
    }
}
