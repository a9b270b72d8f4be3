/*
 * Yields edit entries one at a time, innermost Item path first, removing each from the list the
 * caller passed in; that list is used directly, so it is emptied as entries are taken.
 */
using System;
using System.Collections;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for XmlToEditOrder.
	/// </summary>
	internal class XmlToEditOrder
	{
		ArrayList _list;
		public XmlToEditOrder(ArrayList xmlToEditList)
		{
            _list = xmlToEditList;
		}



		public XmlToEdit getNext()
		{
			XmlToEdit xmlToEdit=null;
			foreach (XmlToEdit xmlToEdit0 in _list)
			{
				if(isInner(xmlToEdit0))
				{
					xmlToEdit = xmlToEdit0;
					break;
				}
			}

			if(xmlToEdit!=null)
			{
				_list.Remove(xmlToEdit);
				return xmlToEdit;
			}

			if(_list.Count>0)
			{
				xmlToEdit = _list[0] as XmlToEdit;
				_list.Remove(xmlToEdit);
				return xmlToEdit;
			}

			return null;
		}

		/// <summary>
		/// An entry is innermost when no other remaining entry's Item lies beneath its Item. If no
		/// entry qualifies, getNext falls back to the first entry.
		/// </summary>
		private bool isInner(XmlToEdit xmlToEdit)
		{
			foreach (XmlToEdit xmlToEdit0 in _list)
			{
				if(!xmlToEdit0.Equals(xmlToEdit)
					&&!xmlToEdit0.Item.Equals(xmlToEdit.Item)
					&&xmlToEdit0.Item.StartsWith(xmlToEdit.Item+"/"))
				{
					return false;
				}
			}

			return true;
		}
	}
}
