/*
 * Adapts the form's stored mail envelope entity to the InfoPath SemiTrust MailEnvelope interfaces,
 * so code written against those interfaces reads and writes the form's To, CC, BCC, Subject and
 * Visible values directly on the form entity.
 */
using System;
using BravoRo.Service.Entity;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode
{
	public class MailEnvelopeObject : Microsoft.Office.Interop.InfoPath.SemiTrust.MailEnvelopeObject, Microsoft.Office.Interop.InfoPath.SemiTrust.MailEnvelope
	{
		private BravoRo.Service.Entity.Form form;
		public MailEnvelopeObject(BravoRo.Service.Entity.Form frm)
		{
			form = frm;
			// An empty envelope is created when none exists, so the property accessors below can
			// reach form.MailEnvelope without their own null checks.
			if (form.MailEnvelope == null)
				form.MailEnvelope = new BravoRo.Service.Entity.MailEnvelope();
		}
		public String To 
		{
			get { return form.MailEnvelope.To; }
			set { form.MailEnvelope.To = value; }
		}
		public String CC 
		{
			get { return form.MailEnvelope.CC; }
			set { form.MailEnvelope.CC = value; }		
		}
		public String BCC
		{
			get { return form.MailEnvelope.BCC; }
			set { form.MailEnvelope.BCC = value; }	
		}
		public String Subject 
		{
			get { return form.MailEnvelope.Subject; }
			set { form.MailEnvelope.Subject = value; }	
		}
		public Boolean Visible
		{
			get { return form.MailEnvelope.Visible; }
			set { form.MailEnvelope.Visible = value; }	
		}

	}
}
