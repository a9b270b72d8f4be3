/*
 * Forwards form events (load, click, change, submit, view switch, validation, version upgrade,
 * merge, import) to both the managed-code and script-code handlers. Every entry point does nothing
 * when ConfigUtil.EnableFormCodes is off. Managed handlers run before script handlers, except for
 * merge and after-import, where script code runs first.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for FormCodeDispatchWorker.
	/// </summary>
	internal class FormCodeDispatchWorker
	{
		/// <summary>
		/// Operation names for change events. Updated is the one that OnValueNodeAfterChange
		/// passes.
		/// </summary>
		public static String _Delete = "Delete";

		public static String _Insert = "Insert";

		public static String _Update = "Update";

		public static String Updated = "Updated";

		public FormCodeDispatchWorker()
		{
		}
		
		/// <summary>
		/// Loads the manifest's managed assembly first and then its script source.
		/// </summary>
		public static void load(Manifest manifest)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ManagedCodeLoadWorker.loadManagedAssembly(manifest);
			ScriptCodeLoadWorker.loadScriptSource(manifest);
		}

		public static void OnClick(Form form, string buttonId, string buttonSource)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ManagedCodeOnClickWorker.OnClick(form, buttonId, buttonSource);
			ScriptCodeOnClickWorker.OnClick(form, buttonId, buttonSource);
		}

		public static void OnAfterChange(Form form, string path, XmlNode xmlChangedNode, string operation, bool isValueNode)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ManagedCodeOnAfterChangeWorker.OnAfterChange(form, path, xmlChangedNode, operation, isValueNode);
			ScriptCodeOnAfterChangeWorker.OnAfterChange(form, path, xmlChangedNode, operation, isValueNode);
		}

		public static void OnValueNodeAfterChange(Form form, XmlNode xmlValueNode)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			// Nodes that are no longer in the document are ignored, so no path is built for
			// detached nodes.
			if (!DOMUtil.isInDocument(xmlValueNode))
				return;
			
			string path = DOMUtil.getNodePath(xmlValueNode);
			OnAfterChange(form, path, xmlValueNode, Updated, true);
		}

		public static void OnLoad(Form form)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ManagedCodeOnLoadWorker.OnLoad(form);
			ScriptCodeOnLoadWorker.OnLoad(form);
		}
		
		/// <summary>
		/// Returns false when form codes are off. Otherwise it returns true as soon as the managed
		/// handler does, without calling the script handler. Only a false managed result lets the
		/// script handler decide.
		/// </summary>
		public static bool OnSubmitRequest(Form form)
		{
			if (!ConfigUtil.EnableFormCodes)
				return false;

			bool bValid = ManagedCodeOnSubmitRequestWorker.OnSubmitRequest(form);
			if (bValid)
				return true;

			return ScriptCodeOnSubmitRequestWorker.OnSubmitRequest(form);
		}

		public static void OnSwitchView(Form form)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			// Only the template build, XML build and view update commands raise this event.
			// CMD_BUILD_BY_PARAMETERS and all other commands do not.
			if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE) ||
				form.Command.Equals(JetConstant.CMD_BUILD_BY_XML) ||
				form.Command.Equals(JetConstant.CMD_UPDATE_View))
				{
				ManagedCodeOnSwitchViewWorker.OnSwitchView(form);

				ScriptCodeOnSwitchViewWorker.OnSwitchView(form);
			}
		}

		public static void OnValidate(Form form, string operation)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ManagedCodeOnValidateWorker.OnValidate(form, operation);

			ScriptCodeOnValidateWorker.OnValidate(form, operation);
		}

		public static void OnVersionUpgrade(Form form, VersionCode docVersion)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ManagedCodeOnVersionUpgradeWorker.OnVersionUpgrade(form, docVersion);
			ScriptCodeOnVersionUpgradeWorker.OnVersionUpgrade(form, docVersion);
		}

		public static void OnMergeRequest(Form form, ArrayList xmlList)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ScriptCodeOnMergeRequestWorker.OnMergeRequest(form, xmlList);
			ManagedCodeOnMergeRequestWorker.OnMergeRequest(form, xmlList);
		}

		public static void OnAfterImport(Form form)
		{
			if (!ConfigUtil.EnableFormCodes)
				return;

			ScriptCodeOnAfterImportWorker.OnAfterImport(form);
			ManagedCodeOnAfterImportWorker.OnAfterImport(form);
		}
	}
}
