/*
 * Supplies the user-facing message strings. Each method asks ConfigUtil.IsCN() on every call and
 * returns either a Chinese or an English text. Several strings are only prefixes, which callers
 * complete with an adapter name, a status code or a URI. CannotInsertSectionOrRowMessage first
 * prefers a text set in configuration and falls back to the built-in pair only when that is null.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;

using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util 
{
	internal class MessageUtil 
	{
	    /// <summary>
	    /// statusCode is appended through the enum's string conversion, so a defined code shows by
	    /// name; for example, 404 appears as "NotFound" rather than the number.
	    /// </summary>
	    public static string HttpErrorToSubmit(HttpStatusCode statusCode) 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "提交表单时遇到错误，响应状态代码为：" + statusCode;
	        }
	        else 
	        {
	            return "Error to submit the form, response Status Code is " + statusCode;
	        }
	    }

	    /// <summary>
	    /// The full URI text leads the message, e.g. an existing target yields "&lt;uri&gt; has
	    /// existed." in English.
	    /// </summary>
	    public static string DavFormExisted(Uri uri) 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return uri.ToString() + " 已经存在。";
	        }
	        else 
	        {
	            return uri.ToString() + " has existed.";
	        }
	    }

	    public static string NeedsKeyTempFolder() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "键BravoRo.Service.TempFolder未设置。";    
	        }
	        else 
	        {
	            return "Please set the key BravoRo.Service.TempFolder first.";
	        }
	    }

	    public static string NeedsMailToAddress() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "邮件地址To、Cc、Bcc其中之一必须被设置。";
	        }
	        else 
	        {
	            return "One of To, Cc, or Bcc e-mail address must be specified.";
	        }
	    }

	    public static string NeedsMailFromAddress() 
	    {
		     if (ConfigUtil.IsCN()) 
		     {
		         return "找不到邮件发送地址。";
		     }
		     else 
		     {
		         return "Cannot find the From e-mail address.";
		     }
	    }

	    public static string FormSubmitted() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "表单提交成功。";
	        }
	        else 
	        {
	            return "The form was submitted successfully.";
	        }
	    }

	    public static string OnSubmitRequestFailed() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            // The embedded "\n" splits this message, in both languages, into a headline and an
	            // explanation line.
	            return "ObtaLio Service未能提交表单。\nonSubmitRequest事件的返回值标识提交失败。";
	        }
	        else 
	        {
	            return "ObtaLio Service cannot submit the form.\nThe onSubmitRequest event handler returned a value indicating that the submit failed.";
	        }
	    }

	    /// <summary>
	    /// This and the other Error2* methods return only a prefix ending in a colon or a space.
	    /// Callers append the adapter or data object name, as FormExportMailWorker does with the
	    /// mail adapter name.
	    /// </summary>
	    public static string Error2Load() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "加载失败：";
	        }
	        else 
	        {
	            return "Error to load ";
	        }
	    }

	    public static string Error2Query() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "查询失败：";
	        }
	        else 
	        {
	            return "Error to query ";
	        }
	    }

	    public static string Error2Refresh() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "刷新失败：";
	        }
	        else 
	        {
	            return "Error to refresh ";
	        }
	    }

	    public static string Error2Submit() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "提交失败：";
	        }
	        else 
	        {
	            return "Error to sumbit ";
	        }
	    }

	    public static string SelectFileMessage() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "[请选择一个文件...]";
	        }
	        else 
	        {
	            return "[Please select a file ...]";
	        }
	    }

	    public static string CannotLoadSystemAssembly() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "未能加载System程序集。";
	        }
	        else 
	        {
	            return "Cannot load System Assembly.";
	        }
	    }

	    public static string DotNet2Required() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "需要 .NET Framework version 2.0。";
	        }
	        else 
	        {
	            return ".NET Framework version 2.0 Required.";
	        }
	    }

	    public static string PrintableVersion() 
	    {
	        if (ConfigUtil.IsCN()) 
	        {
	            return "可打印版本";
	        }
	        else 
	        {
	            return "Printable Version";
	        }
	    }

	    /// <summary>
	    /// A configured message takes priority in both languages. Only null falls through, so an
	    /// empty configured string is still returned as it is.
	    /// </summary>
	    public static string CannotInsertSectionOrRowMessage() 
	    {
	    	String message = ConfigUtil.CannotInsertSectionOrRowMessage();
	        if (message != null) 
	        {
	        	return message;
	        }
	    	
	        if (ConfigUtil.IsCN()) 
	        {
	            return "不能插入节或行：\n因为该片段没有有效的插入点，所以试图进行的片断操作无法完成。";
	        }
	        else 
	        {
	            return "Cannot insert the section or row because:\nThe attempted fragment operation cannot be completed because there is no valid insertion point for the fragment.";
	        }
	    }

	}
}
