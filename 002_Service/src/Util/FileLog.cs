/*
 * Writes diagnostic text to files whose paths come from configuration settings, and each writer
 * does nothing when its setting is null. log(String) appends one timestamped UTF-8 line to a
 * single log file. The exception and environment helpers are built on it, so they share the same
 * setting. The two folder-based writers instead create or overwrite one file per name under a
 * configured folder. Write failures inside these file writers are caught and ignored.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace BravoRo.Service.Util 
{
	public class FileLog {
	    /// <summary>
	    /// FileMode.Append creates the file if it is absent, so each call adds one line of the form
	    /// "&lt;DateTime.Now&gt; &lt;message&gt;\r\n", encoded to UTF-8 and written in a single
	    /// Write.
	    /// </summary>
	    public static void log(String message) 
	    {
	        // Any exception, such as a bad path or a file locked by another writer, is discarded
	        // so a logging call does not interrupt the caller.
	        try 
	        {
		     String name = ConfigUtil.GetSetting("BravoRo.Service.LogFile");
		     if (name != null) 
		     {
		        FileStream fs = new FileStream(name, FileMode.Append);
		        byte[] contents = Encoding.UTF8.GetBytes(DateTime.Now.ToString() + " " + message + "\r\n");
		        fs.Write(contents, 0, contents.Length);
		        fs.Close();
		     }
	    	} 
	    	catch (Exception) 
	    	{
	    	}
	    }

	    /// <summary>
	    /// Logs the message and stack trace of the exception and of up to two levels of
	    /// InnerException, each as its own timestamped line; deeper inner exceptions are not
	    /// written. The setting check here skips walking the chain when logging is off, although
	    /// log(String) checks the setting again.
	    /// </summary>
	    public static void log(Exception exception) 
	    {
		    String name = ConfigUtil.GetSetting("BravoRo.Service.LogFile");
		    if (name != null) 
		    {
			log("Exception:");
			log(exception.Message);
			log(exception.StackTrace);
			if (exception.InnerException != null) 
			{
		  		log("Exception.InnerException:");
				log(exception.InnerException.Message);
				log(exception.InnerException.StackTrace);
				if (exception.InnerException.InnerException != null) 
				{
				    log("Exception.InnerException.InnerException:");
		    		log(exception.InnerException.InnerException.Message);
					log(exception.InnerException.InnerException.StackTrace);
				}
			}
		}
	    }

	    /// <summary>
	    /// Builds one multi-line block listing the OS version, the runtime version and, for every
	    /// assembly loaded in the current AppDomain, its full name, GAC flag, location and image
	    /// runtime version. The block is written as a single timestamped entry.
	    /// </summary>
	    public static void logEvironment() 
	    {
		String name = ConfigUtil.GetSetting("BravoRo.Service.LogFile");
		if (name != null) 
		{
		    try {
			StringBuilder buffer = new StringBuilder();
			buffer.Append("\r\n");
			buffer.Append("OS: " + Environment.OSVersion + "\r\n");
			buffer.Append("DotNet: " + Environment.Version + "\r\n");
			buffer.Append("\r\n");
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) 
			{
			    buffer.Append(assembly.FullName + "\r\n");
			    buffer.Append("\tIn GAC: " + assembly.GlobalAssemblyCache + "\r\n");
			    buffer.Append("\tLocation: " + assembly.Location + "\r\n");
			    buffer.Append("\tImageRuntimeVersion: " + assembly.ImageRuntimeVersion + "\r\n");
			}

			log(buffer.ToString());
		    } 
		    catch (Exception exception) 
		    {
			// If gathering the details throws, the exception's message and trace are logged
			// instead of the block.
			log(exception.Message);
			log(exception.StackTrace);
		    }
		}
	    }

	    /// <summary>
	    /// Writes message as the whole content of file 'name' in the configured log folder, with no
	    /// timestamp; FileMode.Create overwrites an existing file, so only the last write for each
	    /// name remains.
	    /// </summary>
	    public static void log(String name, String message) 
	    {
	        try 
	        {
		     String folder = ConfigUtil.GetSetting("BravoRo.Service.LogFolder");
		     if (folder != null) 
		     {
		        FileStream fs = new FileStream(folder + "\\" + name, FileMode.Create);
		        byte[] contents = Encoding.UTF8.GetBytes(message);
		        fs.Write(contents, 0, contents.Length);
		        fs.Close();
		     }
	    	} 
	    	catch (Exception) 
	    	{
	    	}
	    }

	    /// <summary>
	    /// Same pattern as the two-argument log but with its own folder setting, saving the xml
	    /// under the object name plus ".xml", e.g. "Customers" becomes
	    /// "&lt;folder&gt;\Customers.xml", overwritten on every call.
	    /// </summary>
	    public static void logDataObject(String dataObjectName, String xml) 
	    {
	        try 
	        {
		     String folder = ConfigUtil.GetSetting("BravoRo.Service.DataObjectLogFolder");
		     if (folder != null) 
		     {
		        FileStream fs = new FileStream(folder + "\\" + dataObjectName + ".xml", FileMode.Create);
		        byte[] contents = Encoding.UTF8.GetBytes(xml);
		        fs.Write(contents, 0, contents.Length);
		        fs.Close();
		     }
	    	} 
	    	catch (Exception) 
	    	{
	    	}
	    }
	}
}
