/*
 * Holds the settings of an email submit adapter as plain mutable properties. For the To, Cc, Bcc,
 * Subject and attachment-file-name parts there is a raw value, a value-type string, a resolved
 * string and a QueryXslt, while the intro text has only a raw value. The class does no evaluation
 * itself; callers fill and read the fields. Clone gives a shallow copy, and the static
 * isSumbitViewMailMessge reads one of these objects through a form's manifest to report its
 * IsEmailAttachmentTypeNone flag.
 */
namespace BravoRo.Service.Entity {
    using System;
    using System.Web;
    using System.Xml.XPath;
    using BravoRo.Service.Util;
    using BravoRo.Service;

    public class DataEmailAdapter : DataAdapter, System.ICloneable {
        /// <summary>
        /// Public, mutable static strings. Nothing in this class compares against them, so changing
        /// either affects only code elsewhere that reads them.
        /// </summary>
        public static String Expression = "expression";
        public static String Literal = "literal";

		#region variables
        /// <summary>
        /// Each address or subject part is kept three ways: the configured value, a string naming
        /// its type, and a separate resolved string. The class never derives one from another, so
        /// callers must keep them consistent.
        /// </summary>
        private String toValue;
        private String toValueType;
        private String to;

        private String ccValue;
        private String ccValueType;
        private String cc;

        private String bccValue;
        private String bccValueType;
        private String bcc;

        private String subjectValue;
        private String subjectValueType;
        private String subject;

        /// <summary>
        /// Unlike the other parts, the intro has no type, resolved value or QueryXslt.
        /// </summary>
        private String introValue;
        
        private String attachmentFileNameValue;
        private String attachmentFileNameValueType;
        private String attachmentFileName;


        /// <summary>
        /// One QueryXslt per part; all start null and are set only through the properties below.
        /// </summary>
        private QueryXslt toQueryXslt;
        private QueryXslt ccQueryXslt;
        private QueryXslt bccQueryXslt;
        private QueryXslt subjectQueryXslt;
        private QueryXslt attachmentFileNameQueryXslt;

        /// <summary>
        /// The flags default to false until set; isSumbitViewMailMessge reads only
        /// isEmailAttachmentTypeNone.
        /// </summary>
        private bool queryAllowed;
        private bool submitAllowed;
        private bool isEmailAttachmentTypeNone;
		#endregion

		#region properties

		#region
        public String ToValue {
            get {
                return toValue;
            }
            set {
                toValue = value;
            }
        }
        #endregion

		#region
        public String ToValueType {
            get {
                return toValueType;
            }
            set {
                toValueType = value;
            }
        }
        #endregion

		#region
        /// <summary>
        /// To holds the resolved text, separate from ToValue; the setters store whatever they get,
        /// including null.
        /// </summary>
        public String To {
            get {
                return to;
            }
            set {
                to = value;
            }
        }
        #endregion


		#region
        public String CcValue {
            get {
                return ccValue;
            }
            set {
                ccValue = value;
            }
        }
        #endregion
		#region
        public String CcValueType {
            get {
                return ccValueType;
            }
            set {
                ccValueType = value;
            }
        }
        #endregion

        #region
        public String Cc {
            get {
                return cc;
            }
            set {
                cc = value;
            }
        }
        #endregion

        #region
        public String BccValue {
            get {
                return bccValue;
            }
            set {
                bccValue = value;
            }
        }
        #endregion
        #region
        public String BccValueType {
            get {
                return bccValueType;
            }
            set {
                bccValueType = value;
            }
        }
        #endregion
        #region
        public String Bcc {
            get {
                return bcc;
            }
            set {
                bcc = value;
            }
        }
        #endregion
        #region
        public String SubjectValue {
            get {
                return subjectValue;
            }
            set {
                subjectValue = value;
            }
        }
        #endregion
        #region
        public String SubjectValueType {
            get {
                return subjectValueType;
            }
            set {
                subjectValueType = value;
            }
        }
        #endregion
        #region
        public String Subject {
            get {
                return subject;
            }
            set {
                subject = value;
            }
        }
        #endregion
        #region
        public String IntroValue {
            get {
                return introValue;
            }
            set {
                introValue = value;
            }
        }


        #endregion
        #region
        public String AttachmentFileNameValue {
            get {
                return attachmentFileNameValue;
            }
            set {
                attachmentFileNameValue = value;
            }
        }
        #endregion
        #region
        public String AttachmentFileNameValueType {
            get {
                return attachmentFileNameValueType;
            }
            set {
                attachmentFileNameValueType = value;
            }
        }
        #endregion
        #region
        public String AttachmentFileName {
            get {
                return attachmentFileName;
            }
            set {
                attachmentFileName = value;
            }
        }
        #endregion

		#region
		public bool QueryAllowed {
			get {
				return queryAllowed;
			}
			set {
				queryAllowed = value;
			}
		}
		#endregion

		#region
		public bool SubmitAllowed {
			get {
				return submitAllowed;
			}
			set {
				submitAllowed = value;
			}
		}
		#endregion

		#region
		public QueryXslt ToQueryXslt {
			get {
				return toQueryXslt;
			}
			set {
				toQueryXslt = value;
			}
		}
		#endregion

		#region
		public QueryXslt CcQueryXslt {
			get {
				return ccQueryXslt;
			}
			set {
				ccQueryXslt = value;
			}
		}
		#endregion
		#region
		public QueryXslt BccQueryXslt {
			get {
				return bccQueryXslt;
			}
			set {
				bccQueryXslt = value;
			}
		}
		#endregion
		#region
		public QueryXslt SubjectQueryXslt {
			get {
				return subjectQueryXslt;
			}
			set {
				subjectQueryXslt = value;
			}
		}
		#endregion

		#region
		public QueryXslt AttachmentFileNameQueryXslt {
			get {
				return attachmentFileNameQueryXslt;
			}
			set {
				attachmentFileNameQueryXslt = value;
			}
		}
		#endregion

		#region
		public bool IsEmailAttachmentTypeNone {
			get {
				return isEmailAttachmentTypeNone;
			}
			set {
				isEmailAttachmentTypeNone = value;
			}
		}
		#endregion

		#endregion
        /// <summary>
        /// MemberwiseClone copies every field. Strings and flags behave as independent values, but
        /// the QueryXslt fields are references, so the copy and the original share the same
        /// QueryXslt objects, and a change made to one of those objects shows through both.
        /// </summary>
        public Object Clone() {
            BravoRo.Service.Entity.DataEmailAdapter emailAdapter = (BravoRo.Service.Entity.DataEmailAdapter)MemberwiseClone();
            return emailAdapter;
        }

        /// <summary>
        /// Returns true only when the form's manifest has a Submit whose EmailAdapter is set and
        /// has IsEmailAttachmentTypeNone on. A null Submit or EmailAdapter yields false, while a
        /// null form or Manifest throws NullReferenceException.
        /// </summary>
        public static bool isSumbitViewMailMessge(Form form) {
            // The && chain stops at the first null, so EmailAdapter is never read from a missing
            // Submit.
            if (form.Manifest.Submit != null && form.Manifest.Submit.EmailAdapter != null
                    && form.Manifest.Submit.EmailAdapter.IsEmailAttachmentTypeNone) {
                return true;
            }
            return false;
        }

    }
}
