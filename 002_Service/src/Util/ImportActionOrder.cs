/*
 * Hands out import actions one at a time from a private copy of the list, outermost first, and
 * each returned action carries its nested actions. Nesting is judged by one source.fullXPath
 * starting with another's path plus "/". getNext and the recursive fill both remove actions from
 * the copy, so each action is handed out once, either directly or as a sub-action.
 */
using System;
using System.Collections;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for ImportActionOrder.
	/// </summary>
	internal class ImportActionOrder
	{
        ArrayList _list;

		public ImportActionOrder(ArrayList importActionList)
		{
            _list = new ArrayList();
			_list.AddRange(importActionList);
		}


		/// <summary>
		/// Picks the first remaining action that no other remaining action contains, falls back to
		/// the first action in the list, and returns null when the list is empty.
		/// </summary>
		public ImportAction getNext()
		{
			ImportAction importAction=null;
			foreach (ImportAction importAction0 in _list)
			{
				if(isOutter(importAction0))
				{
					importAction = importAction0;
					break;
				}
			}

			if(importAction==null&&_list.Count>0)
			{
				importAction = _list[0] as ImportAction;
			}

			if(importAction!=null)
			{
				_list.Remove(importAction);
				fillImportAction(importAction);
				return importAction;
			}

			return null;
		}

		private void fillImportAction(ImportAction importAction)
		{
            while(true)
			{
				// Repeatedly takes the first remaining descendant that is itself outermost,
				// attaches it and fills it in turn. For paths "/a", "/a/b" and "/a/b/c", the
				// result is a containing b, which contains c.
				ImportAction subAction = getSub(importAction);
				if(subAction==null)
				{
					break;
				}
				else
				{
					if(importAction.subActions==null)
					{
						importAction.subActions = new ArrayList();
					}

					importAction.subActions.Add(subAction);
					fillImportAction(subAction);
				}
			}
		}


		private ImportAction getSub(ImportAction importAction)
		{
			ImportAction subAction=null;
			foreach (ImportAction importAction0 in _list)
			{
				if(importAction0.source.fullXPath.StartsWith(importAction.source.fullXPath+"/")&&isOutter(importAction0))
				{
					subAction = importAction0;
					break;
				}
			}
            
			if(subAction!=null)
			{
				_list.Remove(subAction);
				return subAction;
			}

			return null;
		}

		private bool isOutter(ImportAction importAction)
		{
			foreach (ImportAction importAction0 in _list)
			{
				// Identical paths do not count as nesting, so duplicate actions with the same path
				// are all outermost.
				if(!importAction.Equals(importAction0)
					&&!importAction.source.fullXPath.Equals(importAction0.source.fullXPath)
					&&importAction.source.fullXPath.StartsWith(importAction0.source.fullXPath+"/"))
				{
					return false;
				}
			}

			return true;
		}

	}
}
