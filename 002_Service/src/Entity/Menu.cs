/*
 * Holds one context menu node as plain settable properties with no logic of its own; nested
 * entries are reached through SubMenuList.
 */
using System.Collections;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// A node of a view's context menu: a menu, a button or a separator (Type is JetConstant.MNU_*).
	/// </summary>
	public class Menu
	{
		private string id;
		private string type;
		private string caption;
		private string action;
		private string component;
		private string xmlToEdit;
		private string xmlToEditItem;
		/// <summary>
		/// This field has no initializer, so SubMenuList stays null until a caller assigns a list,
		/// and code reading it must check for null first.
		/// </summary>
		private ArrayList subMenuList;

		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

		public string Action
		{
			get { return action; }
			set { action = value; }
		}

		public string Component
		{
			get { return component; }
			set { component = value; }
		}

		public string XmlToEdit
		{
			get { return xmlToEdit; }
			set { xmlToEdit = value; }
		}

		public string XmlToEditItem
		{
			get { return xmlToEditItem; }
			set { xmlToEditItem = value; }
		}

		public ArrayList SubMenuList
		{
			get { return subMenuList; }
			set { subMenuList = value; }
		}
	}
}
