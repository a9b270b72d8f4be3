/*
 * Submits a form through an email data adapter. submitDoc checks the temp folder, resolves server,
 * sender and recipients from configuration settings and the adapter, then either stores a
 * ViewMailMessage on the form when the adapter's attachment type is none, or writes the form XML
 * to a new file under the temp folder and sends it as an attachment through System.Web.Mail. The
 * recipient, subject and attachment-name getters share one precedence: a fixed adapter value, then
 * a literal value, then a query XSLT run against the form. A missing temp folder or missing
 * recipients add a modal message to the form, while a missing SMTP server or sender setting throws
 * ObtaLioException.
 */
using System;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using System.IO;
using System.Web.Mail;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for DataObjectEmailSubmitWorker.
	/// </summary>
	internal class DataObjectEmailSubmitWorker
	{
		/// <summary>
		/// The SMTP server and sender are resolved before recipients are checked, so a missing
		/// configuration setting surfaces as an exception even when no recipient is set.
		/// </summary>
		public static void submitDoc(Form form, DataEmailAdapter emailAdapter)
		{
			string folder = ConfigUtil.TempFolder();
			if (folder == null || folder.Length <= 0)
			{
				form.ModalMessageList.Add(MessageUtil.NeedsKeyTempFolder());
				return;
			}
			string smtpSerever = getSmtpServer(form, emailAdapter);
			string to = getMailTo(form, emailAdapter);
			string mailFrom = getMailFrom(form, emailAdapter);
			string mailUserName = ConfigUtil.GetSetting("BravoRo.Service.MailUserName");
			string mailPassword = ConfigUtil.GetSetting("BravoRo.Service.MailPassword");
			string tempFolderPath = ConfigUtil.TempFolder();
			string mailCc = getMailCc(form, emailAdapter);
			string mailBcc = getMailBcc(form, emailAdapter);
			// The submit is refused only when To, Cc and Bcc are all null or empty; any one of
			// them is enough to continue.
			if (to == null || to.Length <= 0)
			{
				if (mailCc == null || mailCc.Length <= 0)
				{
					if (mailBcc == null || mailBcc.Length <= 0)
					{
						form.ModalMessageList.Add(MessageUtil.NeedsMailToAddress());
						return;
					}			
				}
			}
			if (mailFrom == null)
			{
				form.ModalMessageList.Add(MessageUtil.NeedsMailFromAddress());
				return;
			}
			// With no attachment nothing is sent here: the prepared message, with a null subject
			// turned into an empty one, is stored on form.ViewMailMessage and the method returns
			// without contacting the SMTP server.
			if (emailAdapter.IsEmailAttachmentTypeNone)
			{
				string mailSubject = getMailSubject(form, emailAdapter);
				if (mailSubject == null)
					mailSubject = "";
				ViewMailMessage viewMailMessage = new ViewMailMessage();
				viewMailMessage.From = mailFrom;
				if (to != null && to.Length > 0)
					viewMailMessage.To = to;
				if (mailCc != null && mailCc.Length > 0)
					viewMailMessage.Cc = mailCc;
				if (mailBcc != null && mailBcc.Length > 0)
					viewMailMessage.Bcc = mailBcc;
				// Credentials are attached only when both the user name and the password settings
				// exist.
				if (mailUserName != null && mailPassword != null)
				{
					viewMailMessage.MailUserName = mailUserName;
					viewMailMessage.MailPassword = mailPassword;
				}
				viewMailMessage.SmtpServer = smtpSerever;
				viewMailMessage.Subject = mailSubject;
				viewMailMessage.AdapterName = emailAdapter.Name;
				viewMailMessage.Intro = getMailIntro(form, emailAdapter);
				form.ViewMailMessage = viewMailMessage;
				return;
			}
			MailMessage mailMessage = new MailMessage();
			mailMessage.From = mailFrom;
			if (to != null && to.Length > 0)
				mailMessage.To = to;
			if (mailCc != null && mailCc.Length > 0)
				mailMessage.Cc = mailCc;
			if (mailBcc != null && mailBcc.Length > 0)
				mailMessage.Bcc = mailBcc;
			// These CDO configuration fields switch on basic SMTP authentication (value 1) with
			// the configured user name and password for the send.
			if (mailUserName != null && mailPassword != null)
			{
				mailMessage.Fields.Add(
					"http://schemas.microsoft.com/cdo/configuration/smtpauthenticate",
					"1");
				mailMessage.Fields.Add(
					"http://schemas.microsoft.com/cdo/configuration/sendusername", 
					mailUserName);
				mailMessage.Fields.Add(
					"http://schemas.microsoft.com/cdo/configuration/sendpassword", 
					mailPassword);
			}
			string mailAttachName = getMailAttachName(form, emailAdapter);
			// Without an adapter attachment name the template name from the publish URL is used,
			// e.g. a publish URL ending in /forms/Order.xsn gives Order, which becomes Order.xml
			// below.
			if (mailAttachName == null)
				mailAttachName = getXSNName(form.Manifest.PublishUrl);
			string mailSubject1 = getMailSubject(form, emailAdapter);
			JetIdCache idCache = new JetIdCache(form.XmlDoc.DocumentElement);
			FileInfo attachFileInfo = cacheAttachmentFile(
				tempFolderPath, 
				mailAttachName, 
				DOMUtil.toString(form.XmlDoc), 
				".xml"
				);
			idCache.reset();
			// A missing subject falls back to the attachment file name including its extension,
			// e.g. Order.xml.
			if (mailSubject1 == null)
				mailSubject1 = attachFileInfo.Name;
			mailMessage.Subject = mailSubject1;
			mailMessage.BodyFormat = MailFormat.Text;
			mailMessage.Body = getMailIntro(form, emailAdapter);
			mailMessage.Attachments.Add(new MailAttachment(attachFileInfo.FullName));
			// SmtpMail.SmtpServer is a static property, so it is set right before Send and affects
			// every later send in the process; send failures propagate to the caller.
			SmtpMail.SmtpServer = smtpSerever;
			SmtpMail.Send(mailMessage);
		}
		/// <summary>
		/// Writes the text as UTF-8 bytes without a byte-order mark into a new file and returns its
		/// FileInfo; FileMode.Create overwrites a file of the same name.
		/// </summary>
		public static FileInfo cacheAttachmentFile(
			string folder,
			string xsnName,
			string attachment,
			string extension
			)
		{
			byte[] siteBytes = System.Text.Encoding.UTF8.GetBytes(attachment);
			FileInfo attachFileInfo = getAttachFileInfo(folder, xsnName, extension);
			FileStream fs_backUp = File.Open(
				attachFileInfo.FullName, 
				System.IO.FileMode.Create, 
				System.IO.FileAccess.Write
			);
			fs_backUp.Write(siteBytes, 0, siteBytes.Length);
			fs_backUp.Close();
			return attachFileInfo;
		}
		private static FileInfo getAttachFileInfo(string folder, string fileName, string extension)
		{
			// Each call creates a new GUID-named subfolder, so submits using the same attachment
			// name do not write to the same file; nothing here removes these folders.
			String tmpFolder = Path.Combine(folder, System.Guid.NewGuid().ToString());
			System.IO.Directory.CreateDirectory(tmpFolder);
			// Forward slashes become backslashes so Path.GetFileName strips a folder part written
			// in either style, e.g. a/b/Order gives Order.
			fileName = Path.GetFileName(fileName.Replace("/", "\\"));
			FileInfo target = null;
			// The file name is lower-cased for the check against the given extension, so Order.XML
			// keeps its name while Order becomes Order.xml.
			if (fileName.ToLower().EndsWith(extension))
				target = new FileInfo(Path.Combine(tmpFolder, fileName));
			else
				target= new FileInfo(Path.Combine(tmpFolder, fileName + extension));
			return target;
		}
		/// <summary>
		/// Keeps the text after the last slash and drops a trailing .xsn in any case, e.g.
		/// C:\forms\Order.XSN gives Order; the forward-slash cut is taken on the whole uri, so when
		/// both kinds appear the part after the last forward slash is used even if a backslash
		/// follows it.
		/// </summary>
		public static string getXSNName(string uri)
		{
			string xsnName = uri;
			int indexOfBack = uri.LastIndexOf("\\");
			if (indexOfBack >= 0)
			{
				xsnName = uri.Substring(indexOfBack + 1);
			}
			int indexOfForward = uri.LastIndexOf("/");
			if (indexOfForward >= 0)
			{
				xsnName = uri.Substring(indexOfForward + 1);
			}
			if (xsnName.ToLower().EndsWith(".xsn"))
			{
				xsnName = xsnName.Substring(0, xsnName.Length - 4);
			}
			return xsnName;
		}
		//SmtpServer
		private static string getSmtpServer(Form form, DataEmailAdapter emailAdapter)
		{
			// The SMTP server comes only from configuration; the adapter is not consulted, and an
			// absent setting throws with code FOESW01.
			string smtpServer = ConfigUtil.GetSetting("BravoRo.Service.SmtpServer");
			if (smtpServer == null)
				throw new ObtaLioException("No BravoRo.Service.SmtpServer", "FOESW01");
			return smtpServer;
		}
		//To
		public static string getMailTo(Form form, DataEmailAdapter emailAdapter)
		{
			// A fixed To wins; otherwise a value with a value type is needed, and any type other
			// than Literal runs the adapter's ToQueryXslt against the form and returns the field
			// value found in its result; with neither, null is returned.
			if (emailAdapter.To != null)
				return emailAdapter.To;
			if (emailAdapter.ToValue != null
				&& emailAdapter.ToValueType != null
				)
			{
				if (emailAdapter.ToValueType.Equals(DataEmailAdapter.Literal))
					return emailAdapter.ToValue;
				else
				{
					XmlDocument queryXsltResult = QueryXsltRunner.runXslt(form, emailAdapter.ToQueryXslt);
					string fieldValue = QueryXsltResultUtil.findFieldValue(queryXsltResult);
					return fieldValue;
				}
			}
			return null;
		}
		//MailFrom
		private static string getMailFrom(Form form, DataEmailAdapter emailAdapter)
		{
			// The sender comes only from configuration, and an absent setting throws with code
			// FOESW02.
			string mailFrom = ConfigUtil.GetSetting("BravoRo.Service.MailFrom");
			if (mailFrom == null)
				throw new ObtaLioException("No BravoRo.Service.MailFrom", "FOESW02");
			return mailFrom;
		}
		//Cc
		public static string getMailCc(Form form, DataEmailAdapter emailAdapter)
		{
			// Same precedence as getMailTo, using the adapter's Cc values and CcQueryXslt.
			if (emailAdapter.Cc != null)
				return emailAdapter.Cc;
			if (emailAdapter.CcValue != null
				&& emailAdapter.CcValueType != null
				)
			{
				if (emailAdapter.CcValueType.Equals(DataEmailAdapter.Literal))
					return emailAdapter.CcValue;
				else
				{
					XmlDocument queryXsltResult = QueryXsltRunner.runXslt(form, emailAdapter.CcQueryXslt);
					string fieldValue = QueryXsltResultUtil.findFieldValue(queryXsltResult);
					return fieldValue;
				}
			}
			return null;
		}
		//Bcc
		public static string getMailBcc(Form form, DataEmailAdapter emailAdapter)
		{
			// Same precedence as getMailTo, using the adapter's Bcc values and BccQueryXslt.
			if (emailAdapter.Bcc != null)
				return emailAdapter.Bcc;
			if (emailAdapter.BccValue != null
				&& emailAdapter.BccValueType != null
				)
			{
				if (emailAdapter.BccValueType.Equals(DataEmailAdapter.Literal))
					return emailAdapter.BccValue;
				else
				{
					XmlDocument queryXsltResult = QueryXsltRunner.runXslt(form, emailAdapter.BccQueryXslt);
					string fieldValue = QueryXsltResultUtil.findFieldValue(queryXsltResult);
					return fieldValue;
				}
			}
			return null;
		}
		//Subject
		public static string getMailSubject(Form form, DataEmailAdapter emailAdapter)
		{
			// Same precedence as getMailTo; a null result lets each caller apply its own fallback
			// subject.
			if (emailAdapter.Subject != null)
				return emailAdapter.Subject;
			if (emailAdapter.SubjectValue != null
				&& emailAdapter.SubjectValueType != null
				)
			{
				if (emailAdapter.SubjectValueType.Equals(DataEmailAdapter.Literal))
					return emailAdapter.SubjectValue;
				else
				{
					XmlDocument queryXsltResult = QueryXsltRunner.runXslt(form, emailAdapter.SubjectQueryXslt);
					string fieldValue = QueryXsltResultUtil.findFieldValue(queryXsltResult);
					return fieldValue;
				}
			}
			return null;
		}
		//Introduction
		private static string getMailIntro(Form form, DataEmailAdapter emailAdapter)
		{
			// Only a null intro is replaced by the fixed default text; an empty intro is kept as
			// an empty body.
			if (emailAdapter.IntroValue == null)
				return "This message was created by ObtaLio Service. The InfoPath form data may be included as an attachment.";
			return emailAdapter.IntroValue;
		}
		//AttachmentFileName
		public static string getMailAttachName(Form form, DataEmailAdapter emailAdapter)
		{
			// Same precedence as getMailTo; a null result makes submitDoc fall back to the
			// template name.
			if (emailAdapter.AttachmentFileName != null)
				return emailAdapter.AttachmentFileName;
			if (emailAdapter.AttachmentFileNameValue != null
				&& emailAdapter.AttachmentFileNameValueType != null
				)
			{
				if (emailAdapter.AttachmentFileNameValueType.Equals(DataEmailAdapter.Literal))
					return emailAdapter.AttachmentFileNameValue;
				else
				{
					XmlDocument queryXsltResult = QueryXsltRunner.runXslt(form, emailAdapter.AttachmentFileNameQueryXslt);
					string fieldValue = QueryXsltResultUtil.findFieldValue(queryXsltResult);
					return fieldValue;
				}
			}
			return null;
		}
	}
}
