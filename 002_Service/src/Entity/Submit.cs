/*
 * Describes one submit action of a form: the data adapter to submit through, whether a script
 * handler runs instead, what happens after the submit, the status dialog and its success and error
 * texts, and a rule set given by name and by object. The class only stores these values. Nothing
 * in it requires that only one adapter slot is set, or that RuleSetName matches RuleSet.
 */
using System;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for Submit.
	/// </summary>
	public class Submit
	{
        /// <summary>
        /// Keyword strings for the after-submit behaviour. They are public static fields rather
        /// than constants, so they are read when the program runs.
        /// </summary>
        public static String AfterSubmit_keepOpen = "keepOpen";
        public static String AfterSubmit_openNew = "openNew";
        public static String AfterSubmit_close = "close";

		/// <summary>
		/// One slot for each adapter kind. All of them start null until a setter fills them.
		/// </summary>
		private DataADOAdapter      adoAdapter;
		private DataWSAdapter       wsAdapter;
		private DataDavAdapter      davAdapter;
		private DataEmailAdapter    emailAdapter;
		private SubmitToHostAdapter submitToHostAdapter;
		private DataHttpAdapter     httpAdapter;
		
		private bool  useScriptHandler;
		private string onAfterSubmit;
		/// <summary>
		/// Unlike the other flags, the status dialog is shown unless it is turned off.
		/// </summary>
		private bool  showStatusDialog = true;
		private string successMessage;
		private string errorMessage;
		/// <summary>
		/// The rule set is kept both by name and as an object. The two are stored separately, so a
		/// setter on one leaves the other unchanged.
		/// </summary>
		private string ruleSetName;
		private RuleSet ruleSet;

		public DataADOAdapter AdoAdapter
		{
			get
			{
				return adoAdapter;
			}
			set
			{
				adoAdapter = value;
			}
		}

		public DataWSAdapter WSAdapter
		{
			get
			{
				return this.wsAdapter;
			}
			set
			{
                this.wsAdapter = value;
			}
		}

		public DataDavAdapter DavAdapter
		{
			get
			{
				return this.davAdapter;
			}
			set
			{
                this.davAdapter = value;
			}
		}

		public DataEmailAdapter EmailAdapter
		{
			get
			{
				return this.emailAdapter;
			}
			set
			{
                this.emailAdapter = value;
			}
		}

		public bool UseScriptHandler
		{
			get
			{
				return this.useScriptHandler;
			}
			set
			{
				this.useScriptHandler = value;
			}
		}

		public DataHttpAdapter HttpAdapter
		{
			get
			{
				return httpAdapter;
			}
			set
			{
				httpAdapter = value;
			}
		}

		public SubmitToHostAdapter SubmitToHostAdapter
		{
			get
			{
				return submitToHostAdapter;
			}
			set
			{
				submitToHostAdapter = value;
			}
		}

        public string OnAfterSubmit
        {
            get
            {
                return onAfterSubmit;
            }
            set
            {
                onAfterSubmit = value;
            }
        }

		public bool ShowStatusDialog
		{
			get
			{
				return showStatusDialog;
			}
			set
			{
				showStatusDialog = value;
			}
		}

		public string SuccessMessage
		{
			get
			{
				return successMessage;
			}
			set
			{
				successMessage = value;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
			set
			{
				errorMessage = value;
			}
		}

		public string RuleSetName
		{
			get
			{
				return ruleSetName;
			}
			set
			{
				ruleSetName = value;
			}
		}

		public RuleSet RuleSet
		{
			get
			{
				return ruleSet;
			}
			set
			{
				ruleSet = value;
			}
		}
	}
}
