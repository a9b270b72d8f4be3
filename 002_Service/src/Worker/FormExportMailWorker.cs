/*
 * Sends a form's prepared mail message over SMTP and reports the outcome in the form's modal
 * message list. sendMailMessage turns the ViewMailMessage into a MailMessage with a UTF-8 HTML
 * body and inline images. A second overload then sends it with the process's default network
 * credentials. A success message is added only for a submit command whose manifest submit section
 * has an email adapter and has the status dialog enabled. On failure, the manifest's ErrorMessage
 * is shown under those same conditions; otherwise a generic error message is added.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Text;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker 
{
	internal class FormExportMailWorker
	{
		public static void exportMail(Form form, ViewMailMessage viewMailMessage) 
		{
	    	try 
	    	{
		    sendMailMessage(viewMailMessage);
		    if (form.Command.Equals(JetConstant.CMD_UPDATE_Submit) &&
		        form.Manifest.Submit != null && form.Manifest.Submit.EmailAdapter != null && 
		        form.Manifest.Submit.ShowStatusDialog) 
		    {
		        // A configured SuccessMessage replaces the built-in "submitted" text; this branch
		        // runs only after the send has returned without throwing.
		        if (form.Manifest.Submit.SuccessMessage != null) 
		        {
		            form.ModalMessageList.Add(form.Manifest.Submit.SuccessMessage);
		        }
		        else
		        {
	       	            form.ModalMessageList.Add(MessageUtil.FormSubmitted());
		        }
		     }
	    }
	    catch (Exception exception) 
	    {
	    	// done records whether the manifest's own ErrorMessage was shown; when it was, the
	    	// generic error and the inner exception message are both left out.
	    	bool done = false;
    		if (form.Command.Equals(JetConstant.CMD_UPDATE_Submit) &&
		    form.Manifest.Submit != null && form.Manifest.Submit.EmailAdapter != null && 
		    form.Manifest.Submit.ShowStatusDialog &&
		    form.Manifest.Submit.ErrorMessage != null)
		{
		    form.ModalMessageList.Add(form.Manifest.Submit.ErrorMessage);
		    done = true;
		}

		if (!done)
		{
	            FormUtil.addModalMessage(form, MessageUtil.Error2Submit() + form.ViewMailMessage.AdapterName, exception, false);
	            // A TargetInvocationException wraps an exception thrown inside a reflected call,
	            // so the inner exception's message is added as well to show the underlying cause.
	            if (exception is System.Reflection.TargetInvocationException && exception.InnerException != null) 
	            {
	                form.ModalMessageList.Add(exception.InnerException.Message);
	            }
		}

            }
		}

	    private static void sendMailMessage(ViewMailMessage viewMailMessage) 
	    {
	    	// Semicolon separators are turned into the commas MailMessage expects in address
	    	// lists, so two addresses joined by ';' become one comma-separated string. The
	    	// converted value is also written back into viewMailMessage.
	    	if (viewMailMessage.To != null) 
	    	{
		   viewMailMessage.To = viewMailMessage.To.Replace(";", ",");
		}

	        // To is passed to the constructor as it stands, while Cc and Bcc are added only when
	        // they are non-empty.
	        MailMessage mailMessage = new MailMessage(viewMailMessage.From, viewMailMessage.To, viewMailMessage.Subject, viewMailMessage.Intro);
	        if (viewMailMessage.Cc != null && viewMailMessage.Cc.Length > 0) 
	        {
		    viewMailMessage.Cc = viewMailMessage.Cc.Replace(";", ",");
		    mailMessage.CC.Add(viewMailMessage.Cc);
		}
		
	        if (viewMailMessage.Bcc != null && viewMailMessage.Bcc.Length > 0) 
	        {
		    viewMailMessage.Bcc = viewMailMessage.Bcc.Replace(";", ",");
		    mailMessage.Bcc.Add(viewMailMessage.Bcc);
		}

	        // Each ContentImage becomes a LinkedResource on the HTML view, keyed by its ContentId
	        // so that the HTML can reference the image as an inline part.
	        AlternateView alternateViewHtml = createAlternateView(viewMailMessage.Html);
	        foreach (ContentImage contentImage in viewMailMessage.ContentImageList) 
	        {
	            LinkedResource linkedResource = createLinkedResource(contentImage.ContentId, new MemoryStream(contentImage.Content));
	            alternateViewHtml.LinkedResources.Add(linkedResource);
	        }

	        mailMessage.AlternateViews.Add(alternateViewHtml);
	        mailMessage.BodyEncoding = Encoding.UTF8;
	        
	        sendMailMessage(viewMailMessage.SmtpServer, mailMessage);
	    }

	    private static void sendMailMessage(string server, MailMessage mailMessage) {
	        SmtpClient smpt = new SmtpClient(server);
	        smpt.Credentials = CredentialCache.DefaultNetworkCredentials;
	        smpt.Send(mailMessage);
	    }

	    private static AlternateView createAlternateView(String html) 
	    {
	        // The HTML body is encoded as UTF-8 and sent with quoted-printable transfer encoding.
	        AlternateView alternateViewHtml = AlternateView.CreateAlternateViewFromString(html, Encoding.UTF8, "text/html");
	        alternateViewHtml.TransferEncoding = TransferEncoding.QuotedPrintable;
	        return alternateViewHtml;
	    }

	    private static LinkedResource createLinkedResource(String contentId, MemoryStream contentStream) 
	    {
	        LinkedResource linkedResource = new LinkedResource(contentStream);
	        linkedResource.ContentId = contentId;
	        return linkedResource;
  	    }
	}
}
