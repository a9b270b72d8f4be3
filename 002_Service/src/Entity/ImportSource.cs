/*
 * Describes one import source by its name, schema and transform strings, and keeps a list of
 * import actions. findImportAction picks the action whose source XPath matches the item being
 * edited.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Entity
{
	public class ImportSource
	{
		private string _name;
		private string _schema;
		private string _transform;
		private string _authoringOfTransform;
		private ArrayList _actionList;
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		public string Schema
		{
			get
			{
				return _schema;
			}
			set
			{
				_schema = value;
			}
		}
		public string Transform
		{
			get
			{
				return _transform;
			}
			set
			{
				_transform = value;
			}
		}
		public string AuthoringOfTransform
		{
			get
			{
				return _authoringOfTransform;
			}
			set
			{
				_authoringOfTransform = value;
			}
		}
		public ArrayList ActionList
		{
			get
			{
				return _actionList;
			}
			set
			{
				_actionList = value;
			}
		}
		/// <summary>
		/// Scans ActionList in order and returns the first action whose source.fullXPath equals
		/// xmlToEdit.Item. Actions with a null fullXPath are skipped. It returns null when the list
		/// is null or nothing matches. Each element is cast to ImportAction, so an element of any
		/// other type throws InvalidCastException.
		/// </summary>
		public ImportAction findImportAction(XmlToEdit xmlToEdit)
		{
			if (ActionList != null) 
			{
				foreach (ImportAction action in ActionList)
				{
					if (action.source.fullXPath != null && 
						action.source.fullXPath.Equals(xmlToEdit.Item))
					{
						return action;
					}
				}
			}
			return null;
		}
	}
}
