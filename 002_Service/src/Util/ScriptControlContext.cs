/*
 * Builds the script host for a form and keeps it on the form. buildContext creates an
 * MSScriptControl, exposes an XDocument and an Application wrapper built from the form, loads
 * every script in the source, and stores all three in form.ScriptControlContext. updateContext and
 * Release both read that stored context and do nothing when it is null, so they only take effect
 * after buildContext has run.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.ManagedCode;


namespace BravoRo.Service.Util
{
	public class ScriptControlContext {
		
    	private MSScriptControl.ScriptControlClass scriptControl;
    	private BravoRo.Service.ManagedCode.XDocument xdoc;
    	private BravoRo.Service.ManagedCode.Application app;
		
		public static void buildContext(ScriptSource scriptSource, Form form) {
    		
    		MSScriptControl.ScriptControlClass scriptControl = new MSScriptControl.ScriptControlClass();
    		
    		BravoRo.Service.ManagedCode.XDocument xdoc = new BravoRo.Service.ManagedCode.XDocument(form);
			BravoRo.Service.ManagedCode.Application app = new BravoRo.Service.ManagedCode.Application(form);

			// Scripts run without any UI, so script code cannot open dialogs on the server.
			scriptControl.AllowUI = false;
			scriptControl.Language = scriptSource.Language;
			
			//	Setting UseSafeSubset to 1 have the ScriptControl check your code for potentially unsafe
			//	broblems
			if(ConfigUtil.UseSafeSubset())
				scriptControl.UseSafeSubset = true;

			scriptControl.Timeout = -1;	//设定Timeout属性值在-1到2,147,483,647之间，在这个范围外，Active Scripting 就会忽略此设定并且切换为系统默认值。   默认值是-1，这个值表示没有脚本超时限制。 
			/////////
			
			scriptControl.AddObject("XDocument", xdoc, false);//usedAsSource配置是否把object加入到script control中作为一个事件源
    		scriptControl.AddObject("Application", app, false);//usedAsSource配置是否把object加入到script control中作为一个事件源

			foreach (string str in scriptSource.ScriptList) {
                scriptControl.AddCode(str);
			}
			ScriptControlContext scontext = new ScriptControlContext();
			scontext.ScriptControl = scriptControl;
			scontext.XDocument = xdoc;
			scontext.Application = app;
			
			form.ScriptControlContext = scontext;
		}
		
		public static void updateContext(Form form) {
			
			if(form.ScriptControlContext != null) {
				BravoRo.Service.ManagedCode.XDocument xdoc = form.ScriptControlContext.XDocument;
				
    			// Points the existing XDocument at a fresh DOM wrapper over the form's current
    			// XmlDoc and resolver, so scripts see a rebuilt document without rebuilding the
    			// script control.
    			xdoc.DOM = new XMLDocument(form, form.XmlDoc, form.XmlNsResolver);


			}
		}
		
		public MSScriptControl.ScriptControlClass ScriptControl {
			get {
				return this.scriptControl;
			}
			set {
				this.scriptControl = value;
			}
		}
		public BravoRo.Service.ManagedCode.XDocument XDocument {
			get {
				return this.xdoc;
			}
			set {
				this.xdoc = value;
			}
		}
		public BravoRo.Service.ManagedCode.Application Application {
			get {
				return this.app;
			}
			set {
				this.app = value;
			}
		}
		public static void Release(Form form) {
			
			// Only the COM script control is released here. The XDocument and Application wrappers
			// are left as they are, and form.ScriptControlContext stays set.
			if(form.ScriptControlContext != null && System.Runtime.InteropServices.Marshal.IsComObject(form.ScriptControlContext.ScriptControl)) {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(form.ScriptControlContext.ScriptControl);				
			}
		}
    }
}
