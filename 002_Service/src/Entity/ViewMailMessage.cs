using System.Collections;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// An e-mail that carries the current view as its HTML body (e-mail submit without attachment).
	/// </summary>
	public class ViewMailMessage
	{
		private string from;
		private string to;
		private string cc;
		private string bcc;
		private string subject;
		private string intro;
		private string html;
		private string smtpServer;
		private string mailUserName;
		private string mailPassword;
		private string adapterName;
		/// <summary>
		/// Starts empty so images can be added at once. The setter can still replace it, null
		/// included.
		/// </summary>
		private ArrayList contentImageList = new ArrayList();

		public string From
		{
			get { return from; }
			set { from = value; }
		}

		public string To
		{
			get { return to; }
			set { to = value; }
		}

		public string Cc
		{
			get { return cc; }
			set { cc = value; }
		}

		public string Bcc
		{
			get { return bcc; }
			set { bcc = value; }
		}

		public string Subject
		{
			get { return subject; }
			set { subject = value; }
		}

		public string Intro
		{
			get { return intro; }
			set { intro = value; }
		}

		/// <summary>
		/// The HTML body, the images referenced as "cid:" + ContentImage.ContentId.
		/// </summary>
		public string Html
		{
			get { return html; }
			set { html = value; }
		}

		public string SmtpServer
		{
			get { return smtpServer; }
			set { smtpServer = value; }
		}

		public string MailUserName
		{
			get { return mailUserName; }
			set { mailUserName = value; }
		}

		public string MailPassword
		{
			get { return mailPassword; }
			set { mailPassword = value; }
		}

		/// <summary>
		/// Plain value; this class does not use it.
		/// </summary>
		public string AdapterName
		{
			get { return adapterName; }
			set { adapterName = value; }
		}

		/// <summary>
		/// ContentImage list, the images embedded in Html.
		/// </summary>
		public ArrayList ContentImageList
		{
			get { return contentImageList; }
			set { contentImageList = value; }
		}
	}
}
