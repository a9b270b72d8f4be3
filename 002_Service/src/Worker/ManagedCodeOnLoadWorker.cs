/*
 * Runs a form's load-time code when its manifest carries a managed assembly. If a model type is
 * present, a model object is created, and its _Startup method gets an Application and an XDocument
 * wrapper. The OnLoad handler then gets a DocReturnEvent, and _Shutdown runs last. Without a model
 * type, a static Loading method on the main type is called with a proxy object instead. Exceptions
 * thrown inside the try blocks are recorded on the form under the handler's name rather than
 * propagated.
 */
namespace BravoRo.Service.Worker
{
  using System;
  using System.Collections;
  using System.Reflection;

  using BravoRo.Service.Entity;
  using BravoRo.Service.ManagedCode;
  using BravoRo.Service.Util;
  using Microsoft.Office.Interop.InfoPath.SemiTrust;

  class ManagedCodeOnLoadWorker
  {
    public static void OnLoad(Form form)
    {
      if (form.Manifest.ManagedAssembly == null)
      {
        return;
      }

      if (form.Manifest.ManagedAssembly.ModelType != null)
      {
        OnManagedCodeLoad(form);
      }
      else
      {
        OnProxyCodeLoad(form);
      }
    }

    private static void OnProxyCodeLoad(Form form)
    {
      MethodInfo method = ProxyCodeUtil.findMethod(form.Manifest.ManagedAssembly.MainType, "Loading");
      if (method == null)
      {
        return;
      }

      Hashtable ht = new Hashtable();
      Object proxyObject = ProxyCodeUtil.CreateProxyObject(form, ht);
      try
      {
        // Loading takes either one argument or two; with two, the second always receives null.
        if (method.GetParameters().Length == 1)
        {
          method.Invoke(null, new Object[] {proxyObject});
        }
        else
        {
          method.Invoke(null, new Object[] {proxyObject, null});
        }
      }
      catch (Exception exc)
      {
        FormUtil.addInnerExceptionMassage(form, method.Name, exc);
        return;
      }
    }

    private static void OnManagedCodeLoad(Form form)
    {
      ManagedCodeUtil.createModel(form);
      Object model = form.ManagedCodeModel;

      MethodInfo method = ManagedCodeUtil.findMethod(model, InfoPathEventType.OnLoad);
      if (method == null)
      {
        return;
      }

      BravoRo.Service.ManagedCode.XDocument document = new BravoRo.Service.ManagedCode.XDocument(form);
      BravoRo.Service.ManagedCode.Application app = new BravoRo.Service.ManagedCode.Application(form);
      BravoRo.Service.ManagedCode.DocReturnEvent returnEvent = new BravoRo.Service.ManagedCode.DocReturnEvent(document);
      // The monitor is stopped in finally, so it stops whether the handlers succeed or throw.
      SDSMonitor monitor = new SDSMonitor(form);
      try
      {
        // Order matters: _Startup gets the app and document before OnLoad runs, and _Shutdown runs
        // only when both calls returned normally.
        MethodInfo startup = ManagedCodeUtil.findMethod(model, "_Startup");
        startup.Invoke(model, new Object[] {app, document});

        method.Invoke(model, new Object[] {returnEvent});

        MethodInfo shutdown = ManagedCodeUtil.findMethod(model, "_Shutdown");
        shutdown.Invoke(model, new Object[0]);
      }
      catch (Exception exc)
      {
        FormUtil.addInnerExceptionMassage(form, method.Name, exc);
        return;
      }
      finally
      {
        monitor.Stop();
      }
    }
  }
}
