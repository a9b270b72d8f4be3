/*
 * Links a form to its managed code assembly. CreateProxyObject instantiates the manifest's hook
 * type, passes it with the form and parameters to a new XmlFormHostItemContainer, then builds the
 * proxy type around that root object. The find methods scan a type's public static methods for a
 * DescriptionAttribute. Its text must begin with a fixed prefix and hold comma-separated key=value
 * pairs, and handlers are chosen by their EventType and MatchPath values.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;

using BravoRo.Service.ManagedCode;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for ProxyCodeUtil.
	/// </summary>
	public class ProxyCodeUtil
	{
		public static object CreateProxyObject(Form form, Hashtable parameters)
		{
			// The hook instance is created first because the proxy's public instance constructor
			// receives it as its only argument.
			object rootObject = form.Manifest.ManagedAssembly.RootAssembly.CreateInstance(form.Manifest.ManagedAssembly.HookType.FullName);
			// The container is not stored, so only the effects of its constructor matter here.
			new XmlFormHostItemContainer(form, rootObject, parameters);
			object proxyObject = form.Manifest.ManagedAssembly.RootAssembly.CreateInstance(
				form.Manifest.ManagedAssembly.ProxyType.FullName, 
				false,
				BindingFlags.Instance | BindingFlags.Public,
				null,
				new object[] { rootObject}, 
				null, 
				null);
			return proxyObject;
		}

        /// <summary>
        /// Returns the first static method, in GetMethods order, whose description has an EventType
        /// equal to eventType, or null. The match is case-sensitive after trimming. Entries that do
        /// not split into exactly two parts on '=' are skipped, including the prefix itself and any
        /// value that contains '='.
        /// </summary>
        public static MethodInfo findMethod(Type type, String eventType)
		{
			char[] splitChars = { ',' };
			char[] splitChars2 = { '=' };

			foreach (MethodInfo method in type.GetMethods())
			{
				if (!method.IsStatic)
				{
					continue;
				}

				foreach (Attribute attrObj in method.GetCustomAttributes(true))
				{
					if (attrObj is DescriptionAttribute)
					{
						DescriptionAttribute attr = (DescriptionAttribute) attrObj;
						string description = attr.Description.Trim();
						if (description.StartsWith("ObtaLio POM"))
						{
							String methodEventType = null;
							string[] attrArray = description.Split(splitChars);
							foreach (string attrEntry in attrArray)
							{
								if (attrEntry.Trim().Length > 0)
								{
									string[] attrKey = attrEntry.Split(splitChars2);
									if (attrKey.Length == 2)
									{
										if (attrKey[0].Trim().Equals("EventType"))
										{
											methodEventType = attrKey[1].Trim();
										}
									}
								}
							}
							if (methodEventType!=null && methodEventType.Equals(eventType))
							{
								return method;
							}
						}
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Uses the same scan as the overload above, but EventType and MatchPath must both match
        /// exactly. A key repeated in one description keeps its last value.
        /// </summary>
        public static MethodInfo findMethod(Type type, String eventType, String matchPath)
		{
			char[] splitChars = { ',' };
			char[] splitChars2 = { '=' };

			foreach (MethodInfo method in type.GetMethods())
			{
				if (!method.IsStatic)
				{
					continue;
				}

				foreach (Attribute attrObj in method.GetCustomAttributes(true))
				{
					if (attrObj is DescriptionAttribute)
					{
						DescriptionAttribute attr = (DescriptionAttribute) attrObj;
						string description = attr.Description.Trim();
						if (description.StartsWith("ObtaLio POM"))
						{
							String methodEventType = null;
							String methodMatchPath = null;

							string[] attrArray = description.Split(splitChars);
							foreach (string attrEntry in attrArray)
							{
								if (attrEntry.Trim().Length > 0)
								{
									string[] attrKey = attrEntry.Split(splitChars2);
									if (attrKey.Length == 2)
									{
										if (attrKey[0].Trim().Equals("EventType"))
										{
											methodEventType = attrKey[1].Trim();
										}
										if (attrKey[0].Trim().Equals("MatchPath"))
										{
											methodMatchPath = attrKey[1].Trim();
										}
									}
								}
							}
							if (methodEventType!=null && methodEventType.Equals(eventType) && methodMatchPath != null && methodMatchPath.Equals(matchPath))
							{
								return method;
							}
						}
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Collects every static method with EventType Validating and any MatchPath, pairing each
        /// method with its path in a ProxyCodeMethod. A method carrying several qualifying
        /// attributes is added once per attribute.
        /// </summary>
        public static ArrayList findValidatingMethods(Type type)
		{
            ArrayList validatingMethods = new ArrayList();
			char[] splitChars = { ',' };
			char[] splitChars2 = { '=' };

			foreach (MethodInfo method in type.GetMethods())
			{
				if (!method.IsStatic)
				{
					continue;
				}

				foreach (Attribute attrObj in method.GetCustomAttributes(true))
				{
					if (attrObj is DescriptionAttribute)
					{
						DescriptionAttribute attr = (DescriptionAttribute) attrObj;
						string description = attr.Description.Trim();
						if (description.StartsWith("ObtaLio POM"))
						{
							String methodEventType = null;
							String methodMatchPath = null;
							
							string[] attrArray = description.Split(splitChars);
							foreach (string attrEntry in attrArray)
							{
								if (attrEntry.Trim().Length > 0)
								{
									string[] attrKey = attrEntry.Split(splitChars2);
									if (attrKey.Length == 2)
									{
										if (attrKey[0].Trim().Equals("EventType"))
										{
											methodEventType = attrKey[1].Trim();
										}
										if (attrKey[0].Trim().Equals("MatchPath"))
										{
											methodMatchPath = attrKey[1].Trim();
										}
									}
								}
							}
							if (methodEventType!=null && methodEventType.Equals("Validating") && methodMatchPath!=null)
							{
								ProxyCodeMethod mi = new ProxyCodeMethod();
								mi.MatchPath = methodMatchPath;
								mi.Method = method;
								validatingMethods.Add(mi);
							}
						}
					}
				}
			}
			return validatingMethods;
		}

	}
}
