/*
 * Picks the view a form is shown in: the manifest view for the form's ViewId, then a view named in
 * the Jet context when the manifest has one by that name, then whatever view form code selects
 * while handling the switch-view event. Unknown view ids throw ObtaLioException before and after
 * that event.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Determines the view to be shown for the form.
	/// </summary>
	internal class FormPrepareViewWorker
	{
		public static void prepareView(Form form)
		{
			View view = form.Manifest.getView(form.ViewId);
			if (view == null)
				throw new ObtaLioException("no view " + form.ViewId, "FPVW01");
			// When ViewId is null, the id of the view getView returned is stored back so later
			// lookups by id find the same view.
			if (form.ViewId == null)
				form.ViewId = view.Id;
			string viewName = form.JetContext.ViewName;
			if (viewName != null && viewName.Length > 0)
			{
				View view1 = form.Manifest.getViewByName(viewName);
				if (view1 != null)
				{
					view = view1;
					form.ViewId = view.Id;
				}
				// else the Id is already proper set
			}
			form.IsFormLoaded = true;
			FormCodeDispatchWorker.OnSwitchView(form);
			// The view is looked up again only if the dispatched form code set IsViewSwitched; an
			// unknown id then throws with code FPVW02.
			if (form.IsViewSwitched)
			{
				view = form.Manifest.getView(form.ViewId);
				if (view == null)
					throw new ObtaLioException("no view " + form.ViewId, "FPVW02");				
			}
			form.View = view;
		}
	
	}
}
