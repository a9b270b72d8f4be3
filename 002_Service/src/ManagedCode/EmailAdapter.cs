/*
 * Exposes a form's email data adapter through the InfoPath semi-trust EmailAdapter interface. The
 * constructor swaps the given adapter for the form's current one, and every property then reads
 * and writes that resolved object. The recipient, subject and attachment-name getters return a
 * value held on the adapter when it is non-null. Otherwise they fall back to a value computed by
 * DataObjectEmailSubmitWorker from the form and adapter. Submit hands the same form and resolved
 * adapter to the worker, so values assigned through the setters are on the object the worker
 * receives.
 */
using System;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.ManagedCode
{
	public class EmailAdapter : EmailAdapterObject, Microsoft.Office.Interop.InfoPath.SemiTrust.EmailAdapter
	{
		private Form form;
		private DataEmailAdapter emailAdapter;
        
        public EmailAdapter( Form frm, DataEmailAdapter adapter )
        {
            form = frm;
            // The argument is not kept: whatever getCurrentAdapter returns for this form becomes
            // the target of every later read, write and Submit, so edits made through this wrapper
            // land on that object.
            emailAdapter = ( DataEmailAdapter )DataAdapterTableUtil.getCurrentAdapter(
                form, adapter );
        }

		public bool QueryAllowed
		{
			get	
            {
                return emailAdapter.QueryAllowed;
            }
		}
        
        public bool SubmitAllowed
        {
            get
            {
                return emailAdapter.SubmitAllowed;
            }
        }

        public String Name
        {
            get
            {
                return emailAdapter.Name;
            }
        }

        public String To
        {
            get
            {
                // Only null triggers the computed fallback; an empty string stored on the adapter
                // is returned as is. Assigning null through the setter brings the fallback back.
                if( emailAdapter.To == null )
                {
                    return DataObjectEmailSubmitWorker.getMailTo( form, emailAdapter );
                }
                else
                {
                    return emailAdapter.To;
                }
            }
            set
            {
                emailAdapter.To = value;
            }
        }

        public String CC
        {
            get
            {
                if( emailAdapter.Cc == null )
                {
                    // Same fallback rule as To: a null Cc defers to the worker, while any non-null
                    // value, including an empty one, wins.
                    return DataObjectEmailSubmitWorker.getMailCc( form, emailAdapter );
                }
                else
                {
                    return emailAdapter.Cc;
                }
            }
            set
            {
                emailAdapter.Cc = value;
            }
        }

        public String BCC
        {
            get
            {
                if( emailAdapter.Bcc == null )
                {
                    return DataObjectEmailSubmitWorker.getMailBcc( form, emailAdapter );
                }
                else
                {
                    return emailAdapter.Bcc;
                }
            }
            set
            {
                emailAdapter.Bcc = value;
            }
        }

        public String Subject
        {
            get
            {
                if( emailAdapter.Subject == null )
                {
                    return DataObjectEmailSubmitWorker.getMailSubject( form, emailAdapter );
                }
                else
                {
                    return emailAdapter.Subject;
                }
            }
            set
            {
                emailAdapter.Subject = value;
            }
        }

        public String AttachmentFileName
        {
            get
            {
                // A null file name defers to getMailAttachName, so callers always get either the
                // stored name or the worker's derived one.
                if( emailAdapter.AttachmentFileName == null )
                {
                    return DataObjectEmailSubmitWorker.getMailAttachName(
                        form, emailAdapter );
                }
                else
                {
                    return emailAdapter.AttachmentFileName;
                }
            }
            set
            {
                emailAdapter.AttachmentFileName = value;
            }
        }

        public XdAttachmentType AttachmentType
        {
            get
            {
                return XdAttachmentType.xdAttachmentDocument;
            }
            set
            {
            }
        }

        /// <summary>
        /// Unlike the address and subject properties, Intro has no computed fallback, so a null
        /// IntroValue is returned as null.
        /// </summary>
        public String Intro
        {
            get
            {
                return emailAdapter.IntroValue;
            }
            set
            {
                emailAdapter.IntroValue = value;
            }
        }

		/// <summary>
		/// Submit gets no arguments; everything it sends comes from the state of the form and the
		/// resolved adapter at the time of the call.
		/// </summary>
		public void Submit()
		{
			DataObjectEmailSubmitWorker.submitDoc(
				form, emailAdapter );
		}

		public void Query()
		{
		}

		public void SubmitData( IXMLDOMNode pData )
		{
        }
    }
}
