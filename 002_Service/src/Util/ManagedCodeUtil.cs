/*
 * Reflection helpers over a form's managed-code model object. createModel instantiates the
 * manifest's model type from its assembly once per form. The findMethod overloads scan the model's
 * public methods by name or by InfoPathEventHandler attribute, each returning the first match in
 * GetMethods order or null. findOnValidateMethods instead collects every OnValidate handler
 * together with its attribute.
 */
namespace BravoRo.Service.Util {
	using System;
	using System.Reflection;
	using System.Collections;
	
	using Microsoft.Office.Interop.InfoPath.SemiTrust;
	
	using BravoRo.Service.Entity;
	
	internal class ManagedCodeUtil {
		public static void createModel(Form form) {
			// The model is created only when missing, so repeated calls reuse the same instance.
			if (form.ManagedCodeModel == null) {
				ManagedAssembly mAssembly = form.Manifest.ManagedAssembly;
				form.ManagedCodeModel = mAssembly.RootAssembly.CreateInstance(mAssembly.ModelType.FullName);
			}
		}
		
		public static MethodInfo findMethod(Object model, string name) {
			// GetMethods lists public methods, inherited ones included. With overloads of one
			// name, whichever is listed first is returned.
			MethodInfo[] methodList = model.GetType().GetMethods();
			foreach (MethodInfo method in methodList) {
				if (method.Name.Equals(name)) {
					return method;
				}
			}
			return null;
		}
		
		public static MethodInfo findMethod(Object model, 
			InfoPathEventType eventType) {
			
			MethodInfo[] methodList = model.GetType().GetMethods();
			foreach (MethodInfo method in methodList) {
				foreach (Attribute attribute in method.GetCustomAttributes(true)) {
					if (attribute is InfoPathEventHandlerAttribute) {
						InfoPathEventHandlerAttribute eventAttr = (InfoPathEventHandlerAttribute)attribute;
						
						if (eventAttr.EventType == eventType) {
							return method;
						}
					}
				}
			}
			return null;
		}
		
		public static MethodInfo findMethod(Object model, 
			InfoPathEventType eventType, string matchPath) {
			
			MethodInfo[] methodList = model.GetType().GetMethods();
			foreach (MethodInfo method in methodList) {
				foreach (Attribute attribute in method.GetCustomAttributes(true)) {
					if (attribute is InfoPathEventHandlerAttribute) {
						InfoPathEventHandlerAttribute eventAttr = (InfoPathEventHandlerAttribute)attribute;
						
						// A handler whose MatchPath is null never matches here, and the path
						// comparison is exact and case-sensitive.
						if (eventAttr.EventType == eventType &&
							eventAttr.MatchPath != null &&
							eventAttr.MatchPath.Equals(matchPath)) {
							return method;
						}
					}
				}
			}
			return null;
		}
		
		public static ArrayList findOnValidateMethods(Object model) {
			ArrayList methodList = new ArrayList();
			MethodInfo[] methods = model.GetType().GetMethods();
			foreach (MethodInfo method in methods) {
				// A method carrying several OnValidate attributes yields one entry per attribute,
				// each paired with the same MethodInfo.
				foreach (Attribute attribute in method.GetCustomAttributes(true)) {
					if (attribute is InfoPathEventHandlerAttribute) {
						InfoPathEventHandlerAttribute eventAttr = (InfoPathEventHandlerAttribute)attribute;
						if (eventAttr.EventType == InfoPathEventType.OnValidate) {
							ManagedCodeMethod mcm = new ManagedCodeMethod();
							mcm.EventAttr = eventAttr;
							mcm.Method = method;
							methodList.Add(mcm);
						}
					}
				}
			}
			return methodList;
		}
	}
}
