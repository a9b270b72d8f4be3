/*
 * Locates the managed code assembly named in a manifest, loads it and its reference assemblies
 * from the manifest's packaged CAB files, and records the chosen types on
 * manifest.ManagedAssembly. The files are found by XPath over the manifest's file properties and
 * loaded from bytes; debug symbols are attached only when a debugger is present. A startup-class
 * description on the root assembly decides the model type first. Failing that, types are matched
 * by Description attributes for main, proxy and hook roles, with an entry-point attribute as the
 * fallback for the main type. Without a complete match the manifest is left unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker 
{
	internal class ManagedCodeLoadWorker
	{
	    /// <summary>
	    /// A ReflectionTypeLoadException, which GetTypes can raise when some types fail to load,
	    /// has each of its LoaderExceptions logged before it is rethrown. Other exceptions pass
	    /// through without logging.
	    /// </summary>
	    public static void loadManagedAssembly(Manifest manifest)
	    {
	        try
	        {
	            loadRootAssembly(manifest);
	        }
	        catch (ReflectionTypeLoadException ex)
	        {
	            FileLog.log(ex.Message);
	            FileLog.log(ex.StackTrace);
	            if (ex.LoaderExceptions != null)
	            {
					foreach (Exception exception in ex.LoaderExceptions)
					{
	                    FileLog.log("LoaderException:");
						FileLog.log(exception.Message);
						FileLog.log(exception.StackTrace);
					}
	            }

	            throw ex;
	        }
	    }

	    private static void loadRootAssembly(Manifest manifest)
	    {
	        string prefix = manifest.XsfPrefix;
	        XmlElement root = manifest.Doc.DocumentElement;

            // Builds the path xDocumentClass/package/files/file/fileProperties/property, with each
            // step qualified by the manifest's prefix through NamespaceUtil.toFullName.
            StringBuilder query = new StringBuilder();
	        query.Append("/");
	        query.Append(NamespaceUtil.toFullName(prefix, "xDocumentClass"));
	        query.Append("/");
	        query.Append(NamespaceUtil.toFullName(prefix, "package"));
	        query.Append("/");
            query.Append(NamespaceUtil.toFullName(prefix, "files"));
	        query.Append("/");
	        query.Append(NamespaceUtil.toFullName(prefix, "file"));
	        query.Append("/");
	        query.Append(NamespaceUtil.toFullName(prefix, "fileProperties"));
	        query.Append("/");
	        query.Append(NamespaceUtil.toFullName(prefix, "property"));
	
	        // The two queries differ only in their value predicate, which selects properties
	        // valued rootAssembly or refAssembly.
	        string rootAssemblyQuery = query.ToString() + "[@value='rootAssembly']" ;
	        string refAssemblyQuery = query.ToString() + "[@value='refAssembly']" ;
	
	        XmlElement propertyRootAssembly = (XmlElement)DOMUtil.selectANode(root, rootAssemblyQuery, manifest.NsResolver);
	        // Without a rootAssembly property the method returns and manifest.ManagedAssembly is
	        // not set.
	        if (propertyRootAssembly == null) {
	            return;
	        }

	        // The property sits under fileProperties, which sits under file, so two ParentNode
	        // steps reach the file element whose name attribute holds the assembly file name.
	        XmlElement fileRootAssembly = (XmlElement)propertyRootAssembly.ParentNode.ParentNode;
	        String rootAssemblyFileName = fileRootAssembly.GetAttribute("name");
	        
	        Assembly rootAssembly = null;
	        CABFile rootCABFile = CABFileFinder.findCABFile(manifest, rootAssemblyFileName);
	        try
	        {
	            rootAssembly = Assembly.Load(rootCABFile.ByteOutput, getPDBContent(manifest, rootAssemblyFileName)) ;
	        } 
	        catch (Exception ex)
	        {
	            // A failed root load throws an exception with code "RALW01" and the file name
	            // appended when ProductVersion.code1 is below 12; for 12 or above, the method
	            // returns without recording anything.
	            if (manifest.ProductVersion.code1 < 12) 
	            {
	                throw new ObtaLioException(ex.Message + " - while loading " + rootAssemblyFileName, "RALW01");
	            }
	            return;
	        }

	        ArrayList refAssemblyList = new ArrayList();
	        // Reference assemblies are loaded in document order, and unlike the root load, a
	        // failure here propagates to the caller.
	        XmlNodeList propertyRefAssemblies = DOMUtil.selectNodes(root, refAssemblyQuery, 0, manifest.NsResolver);
	        foreach (XmlElement propertyRefAssembly in propertyRefAssemblies)
		   {
		        XmlElement element1 = (XmlElement)propertyRefAssembly.ParentNode.ParentNode;
		        String fileName = element1.GetAttribute("name");
		        CABFile cabFile = CABFileFinder.findCABFile(manifest, fileName);
		        
		        Assembly refAssembly = Assembly.Load(cabFile.ByteOutput, getPDBContent(manifest, fileName)) ;
	            refAssemblyList.Add(refAssembly);
	   	}


	        ManagedAssembly managedAssembly = null;
	        // A Description attribute on the root assembly that starts with the startup-class
	        // marker is split on commas. Its "Class=" token names the model type, which is matched
	        // against each type's FullName; e.g. "Class=A.B" selects the type whose FullName is
	        // "A.B".
	        foreach (System.Attribute attribute in rootAssembly.GetCustomAttributes(true))
	        {
	            if (attribute is DescriptionAttribute) 
	            {
	                DescriptionAttribute descriptionAttribute = (DescriptionAttribute)attribute;
	                String description = descriptionAttribute.Description.Trim();

	                if (description.StartsWith("InfoPathStartupClass,"))
	                {
	                    StringTokenizer tokenizer = new StringTokenizer(description, ",");
	                    
	                    while (tokenizer.HasMoreTokens()) 
	                    {
	                        String token = tokenizer.NextToken().Trim();
		                if (token.StartsWith("Class=")) 
		                {
			            String className = token.Substring(6);
			            foreach (Type type in rootAssembly.GetTypes()) 
			            {
			                if (type.FullName.Equals(className)) 
			                {
		                            managedAssembly = new ManagedAssembly();
		                            managedAssembly.RootAssembly = rootAssembly;
		                            managedAssembly.ModelType = type;
		                            managedAssembly.RefAssemblyList = refAssemblyList;
		                            // This break leaves only the type loop. Tokenizing continues,
		                            // so a later matching Class= token replaces managedAssembly
		                            // with a new one.
		                            break;
				        }
			            }
		                }
		            }
	                }
	            }
	        }

	        // Fallback path: every type is tested for each role, and when several types match one
	        // role, the last match in GetTypes order is kept.
	        if (managedAssembly == null) 
	        {
	            Type mainType = null;
	            Type proxyType = null;
	            Type hookType = null;

	            foreach (Type type in rootAssembly.GetTypes())
		    {
		        if (isMainType(type)) 
		        {
		            mainType = type;
		        }

		        if (isProxyType(type)) 
		        {
		            proxyType = type;
		        }

		        if (isHookType(type)) 
		        {
		            hookType = type;
		        }
		    }

	            if (mainType == null)
	            { 
	                // Only when no main type was found by description, a type carrying an
	                // attribute whose full type name equals the entry-point attribute name becomes
	                // the main type. The break stops only the attribute loop, so the last such
	                // type is kept.
	                foreach (Type type in rootAssembly.GetTypes())
		        {
		            foreach (Attribute attribute in type.GetCustomAttributes(true))
		            {
		                if (attribute.GetType().FullName.Equals("Microsoft.VisualStudio.Tools.Applications.Contract.EntryPointAttribute"))  
		                {
		                    mainType = type;
		                    break;
		                }
		            }	            
		        }
	            }

	            // All three roles must be found to record an assembly; otherwise each missing role
	            // is logged and the manifest is left unchanged.
	            if (mainType != null && proxyType != null && hookType != null)
		    {
	                managedAssembly = new ManagedAssembly();
	                managedAssembly.RootAssembly = rootAssembly;
		        managedAssembly.MainType = mainType;
		        managedAssembly.ProxyType = proxyType;
		        managedAssembly.HookType = hookType;
	                managedAssembly.RefAssemblyList = refAssemblyList;
		    }
	            else 
	            {
	                if (mainType == null) 
	                {
	                    FileLog.log("Cannot find the main class in " + rootAssembly.FullName);
		        }
	                
	                if (proxyType == null) 
	                {
	                    FileLog.log("Cannot find the proxy class in " + rootAssembly.FullName);
		        }
	                
	                if (hookType == null) 
	                {
	                    FileLog.log("Cannot find the hook class in " + rootAssembly.FullName);
		        }
	            }
	        }

	        if (managedAssembly == null) 
	        {
	            return;
	        }

	        manifest.ManagedAssembly = managedAssembly;
	    }

	    /// <summary>
	    /// Returns null unless a debugger is attached, so symbols are loaded only while debugging.
	    /// The last three characters of the name are replaced with "pdb", e.g. "Code.dll" becomes
	    /// "Code.pdb". When no such CAB file exists, null is returned and the assembly loads
	    /// without symbols.
	    /// </summary>
	    private static byte[] getPDBContent(Manifest manfiest, string name) 
	    {
	      if (!Debugger.IsAttached) 
	      {
	           return null;
	      }
	      
	      name = name.Substring(0, name.Length - 3) + "pdb";
	      CABFile cabFile = CABFileFinder.lookupCABFile(manfiest, name);
	      if (cabFile == null) 
	      {
	           return null;
	      }
	      return cabFile.ByteOutput;
	    }

	    /// <summary>
	    /// This check and the proxy and hook checks match a trimmed Description that starts with
	    /// the prefix tested below and ends with the role suffix, e.g. "...MainClass".
	    /// </summary>
	    private static bool isMainType(Type type) 
	    {
	        foreach (Attribute attribute in type.GetCustomAttributes(true))
	        {
	            if (attribute is DescriptionAttribute) 
	            {
	                DescriptionAttribute descriptionAttribute = (DescriptionAttribute)attribute;
	                String description = descriptionAttribute.Description.Trim();
	                if (description.StartsWith("ObtaLio POM") && description.EndsWith("MainClass"))  
	                {
	                    return true;
		        }
	            }
	        }

	        return false;
	    }

	    private static bool isProxyType(Type type) 
	    {
                foreach (Attribute attribute in type.GetCustomAttributes(true))
	        {
	            if (attribute is DescriptionAttribute) 
	            {
	                DescriptionAttribute descriptionAttribute = (DescriptionAttribute)attribute;
	                String description = descriptionAttribute.Description.Trim();
	                if (description.StartsWith("ObtaLio POM") && description.EndsWith("ProxyClass"))  
	                {
	                    return true;
		        }
	            }
	        }

	        return false;
	    }

	    private static bool isHookType(Type type) 
	    {
		foreach (Attribute attribute in type.GetCustomAttributes(true))
	        {
	            if (attribute is DescriptionAttribute) 
	            {
	                DescriptionAttribute descriptionAttribute = (DescriptionAttribute)attribute;
	                String description = descriptionAttribute.Description.Trim();
	                if (description.StartsWith("ObtaLio POM") && description.EndsWith("HookClass"))  
	                {
	                    return true;
		        }
	            }
	        }

	        return false;
	    }
	}
}
