/*
 * Carries the settings of one xmlToEdit entry as a plain property bag: names, a component type,
 * fragment text, counts and flags. Other code reads and writes these values with no validation and
 * no derived values. Until they are set, reference fields are null, MaxLength and RemoveAncestors
 * are 0, and Proofing is true.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for XmlToEdit.
	/// </summary>
	public class XmlToEdit
	{
		private String name;
		
		private String item;
		
		private String container;
		
		private String viewContext;
		
		private String caption;
		
		private String component;
		
		private String type;
		
		private String innerFragment;
		
		private int removeAncestors;
		
		/// <summary>
		/// The getter hands out this same ArrayList instance, so callers that add or remove items
		/// change the list held here; it stays null until assigned.
		/// </summary>
		private ArrayList chooseFragmentList;

		private int maxLength;

		private string viewName;

		private string multiSelectListBoxRef;

		private string allowedFileTypes;


		/// <summary>
		/// This is the only field with a non-default starting value: every new instance begins with
		/// true rather than the bool default of false.
		/// </summary>
		private bool proofing = true; //v 3.0.0/2
		#region The property methods for getting and setting.

		public int MaxLength
		{
			get
			{
				return maxLength;
			}
			set
			{
				maxLength = value;
			}
		}

		public ArrayList ChooseFragmentList
		{
			get
			{
				return chooseFragmentList;
			}
			set
			{
				chooseFragmentList = value;
			}
		}

		public String Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		
		public String Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}
		
		public String Component
		{
			get
			{
				return component;
			}
			set
			{
				component = value;
			}
		}
		
		public String Container
		{
			get
			{
				return container;
			}
			set
			{
				container = value;
			}
		}
		
		public String InnerFragment
		{
			get
			{
				return innerFragment;
			}
			set
			{
				innerFragment = value;
			}
		}
		
		public String Item
		{
			get
			{
				return item;
			}
			set
			{
				item = value;
			}
		}

		public String Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public int RemoveAncestors
		{
			get
			{
				return removeAncestors;
			}
			set
			{
				removeAncestors = value;
			}
		}
		
		public String ViewContext
		{
			get
			{
				return viewContext;
			}
			set
			{
				viewContext = value;
			}
		}

		public String ViewName
		{
			get
			{
				return viewName;
			}
			set
			{
				viewName = value;
			}
		}

		public string MultiSelectListBoxRef
		{
			get
			{
				return this.multiSelectListBoxRef;
			}
			set
			{
				this.multiSelectListBoxRef = value;
			}
		}

		public string AllowedFileTypes 
		{
			get 
			{
				return this.allowedFileTypes;
			}
			set
			{
				this.allowedFileTypes = value;
			}

		}

		public bool Proofing
		{
			get { return proofing; }
			set { proofing = value; }
		}
	

		#endregion
	}
}
