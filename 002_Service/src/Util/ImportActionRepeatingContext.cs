/*
 * Merges repeating item nodes from an imported document into the form's main XML document,
 * following an optional import action. A constructor stores the form, the action and both item
 * lists as ArrayLists. doMerge then runs three steps in order: filter drops or rewrites merge
 * items and marks blank main items, merge inserts clones of the remaining merge items beside the
 * main items, and delete removes the marked main items. Deleting last leaves blank main items in
 * place while merge picks its anchors. Matched item pairs recurse into new contexts for each sub
 * action.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;





namespace BravoRo.Service.Util
{
	/// <summary>
	/// ImportActionRepeatingContext 的摘要说明。
	/// </summary>
	internal class ImportActionRepeatingContext
	{
		private Form _form;
		private ImportAction _importAction;

		private ArrayList _mainItemNodeList;
		private ArrayList _mergeItemNodeList;
		/// <summary>
		/// Filled only when the action asks to remove blanks. It stays null otherwise, which delete
		/// treats as nothing to remove.
		/// </summary>
		private ArrayList _deletedMainItemNodeList;

		private NamespaceResolver _mainNsResolver;
		private NamespaceResolver _mergeNsResolver;



		public ArrayList MainItemNodeList 
		{
			get { return _mainItemNodeList; }
		}



		public ArrayList MergeItemNodeList 
		{
			get { return _mergeItemNodeList; }
		}


		public ArrayList DeletedMainItemNodeList 
		{
			get { return _deletedMainItemNodeList; }
		}


		/// <summary>
		/// Looks up the action for this XmlToEdit in the manifest's import source and uses it only
		/// if it has insert settings. Otherwise the context runs with no action, which skips filter
		/// and places clones after the last main item.
		/// </summary>
		public ImportActionRepeatingContext(
			Form form, XmlToEdit xmlToEdit, XmlNodeList mainItemNodeList, XmlNodeList mergeItemNodeList, NamespaceResolver mergeNsResolver)
		{
			if (form.Manifest.ImportParameters != null && form.Manifest.ImportParameters.ImportSource != null)
			{
				ImportAction importAction = form.Manifest.ImportParameters.ImportSource.findImportAction(xmlToEdit);
				if (importAction != null && importAction.insert != null)
				{
					init(form, importAction, mainItemNodeList, mergeItemNodeList, mergeNsResolver);
					return;
				}
			}
			init(form, null, mainItemNodeList, mergeItemNodeList, mergeNsResolver);
		}

		/// <summary>
		/// Callers in this file pass only actions that have insert set, and filter and merge read
		/// insert whenever an action is present.
		/// </summary>
		public ImportActionRepeatingContext(Form form,
			ImportAction importAction, XmlNodeList mainItemNodeList, XmlNodeList mergeItemNodeList, NamespaceResolver mergeNsResolver)
		{
			init(form, importAction, mainItemNodeList, mergeItemNodeList, mergeNsResolver);
		}


		private void init(Form form,
			ImportAction importAction, XmlNodeList mainItemNodeList, XmlNodeList mergeItemNodeList, NamespaceResolver mergeNsResolver)
		{
			_form = form;
			_importAction = importAction;
			_mainItemNodeList = DOMUtil.toArrayList(mainItemNodeList);
			_mergeItemNodeList = DOMUtil.toArrayList(mergeItemNodeList);
			// Main items are resolved with the form's own namespace resolver, and merge items with
			// the imported document's resolver.
			_mainNsResolver= form.XmlNsResolver;
			_mergeNsResolver = mergeNsResolver;
		}


		public void doMerge()
		{
			this.filter();
			this.merge();
			this.delete();
		}


		private void filter()
		{
			if (_importAction != null) // 设置了导入
			{
				// Data matching: a merge item whose match value equals a main item's is treated as
				// an existing record and is not inserted. Null match values never match.
				if (_importAction.insert.matchType != null
					&& _importAction.insert.matchType.Equals("data")
					&& _importAction.insert.match != null
					&& _importAction.insert.match.Trim().Length > 0)
				{
					//2008.7.24 chg begin
					ArrayList sourceMatchList = MergeMatch.collectMergeMatchList(
						_importAction, _mainItemNodeList, _form.XmlNsResolver);
					ArrayList mergeMatchList = MergeMatch.collectMergeMatchList(
						_importAction, _mergeItemNodeList, _mergeNsResolver);

					foreach (MergeMatch sourceMatch in sourceMatchList)
					{
						ArrayList existMergeMatchList = new ArrayList();
						foreach (MergeMatch mergeMatch in mergeMatchList)
						{
							if (sourceMatch.matchValue != null
								&& mergeMatch.matchValue != null
								&& sourceMatch.matchValue.Equals(mergeMatch.matchValue))
							{
								existMergeMatchList.Add(mergeMatch);
								// 2008.7.23 add begin
								if (_importAction.subActions != null)
								{
									// For each matched pair, every sub action runs on the nodes at
									// its path relative to the parent action, under both the main
									// item and the merge item. Skip and keepAttribute actions do
									// nothing, insert actions recurse into a new repeating
									// context, and concatenate actions merge text anchored on the
									// main item.
									foreach (ImportAction importAction in _importAction.subActions)
									{
										string relativePath = ImportActionUtil.getRelativePath(
											_importAction.source.fullXPath, importAction.source.fullXPath);
										XmlNodeList subSourceItemNodeList = DOMUtil.selectNodes(
											sourceMatch.itemNode, relativePath, 0, _form.XmlNsResolver);
									
										XmlNodeList subMergeItemNodeList = DOMUtil.selectNodes(
											mergeMatch.itemNode, relativePath, 0, _mergeNsResolver);
                                        if (!importAction.skip && !importAction.keepAttribute)
                                        {
                                            if (importAction.insert != null)
                                            {
                                                ImportActionRepeatingContext implRepeatingCtx = new ImportActionRepeatingContext(
                                                    _form, importAction, subSourceItemNodeList, subMergeItemNodeList, _mergeNsResolver);
                                                implRepeatingCtx.doMerge();
                                            }
                                            if (importAction.concatenate != null)
                                            {
                                                ImportActionTextFieldContext importActionCtx = new ImportActionTextFieldContext(
                                                    _form, importAction, subSourceItemNodeList, subMergeItemNodeList, _mergeNsResolver);
                                                importActionCtx.mainContextNode = sourceMatch.itemNode;
                                                importActionCtx.doMerge();
                                            }
                                        }
									}
								}
								// 2008.7.23 add end
							}
						}
						// Removal waits until after the inner loop so that mergeMatchList is not
						// changed while it is being iterated. That list keeps every entry, so one
						// merge item can match several main items.
						foreach (MergeMatch existMergeMatch in existMergeMatchList)
						{
							_mergeItemNodeList.Remove(existMergeMatch.itemNode);
						}
					}
					//2008.7.24 chg end
				}

				// Prefixing applies only to merge items left after matching, and only where the
				// computed prefix is non-null.
				if (_importAction.insert.prefix != null
					&& _importAction.insert.prefix.Trim().Length > 0
					&& _importAction.insert.prefixType != null)
				{
					foreach (XmlNode mergeItemNode in _mergeItemNodeList)
					{
						string prefixValue = ImportActionUtil.getPrefixValue(
							_importAction.insert.prefix, _importAction.insert.prefixType,
							mergeItemNode, _mergeNsResolver);
						if (prefixValue != null)
						{
							DOMUtil.setNodeValue(mergeItemNode, prefixValue + DOMUtil.getNodeValue(mergeItemNode));
						}
					}
				}


				// With removeBlanks set to 1, blank main items are only marked here and are
				// deleted after merge. Blank merge items are dropped at once so they are never
				// inserted.
				if (_importAction.insert.removeBlanks != null
					&& _importAction.insert.removeBlanks.Equals("1"))
				{
					_deletedMainItemNodeList = new ArrayList();
					foreach (XmlNode mainItemNode in _mainItemNodeList)
					{
						if (mainItemNode.InnerText.Trim().Length <= 0)
						{
							_deletedMainItemNodeList.Add(mainItemNode);
						}
					}

					// Blank merge items are collected first and removed afterwards because the
					// list cannot change during a foreach.
					ArrayList temp = new ArrayList();
					foreach (XmlNode mergeItemNode in _mergeItemNodeList)
					{
						if (mergeItemNode.InnerText.Trim().Length <= 0)
						{
							temp.Add(mergeItemNode);
						}
					}
					foreach (XmlNode mergeItemNode in temp)
					{
						_mergeItemNodeList.Remove(mergeItemNode);
					}
				}
			}
		}


		private void merge()
		{
			if (MainItemNodeList.Count > 0 && MergeItemNodeList.Count > 0)
			{
				// 2008.7.18 add begin
				if (_importAction != null && _importAction.insert.order != null
					&& _importAction.insert.order.Equals("before"))
				{
					// Inserting before the first main item: the merge list is reversed in place,
					// and each clone goes before the previous one, which restores the original
					// order. With main M1 and merge A, B, B goes before M1 and then A before B,
					// giving A, B, M1. A clone the schema rejects is skipped and the anchor stays.
					XmlNode mainItemNode = MainItemNodeList[0] as XmlNode;
					if (mainItemNode is XmlElement)
					{
						XmlElement mainItemElement = mainItemNode as XmlElement;
						XmlElement mainParentElement = (XmlElement)mainItemNode.ParentNode;

						MergeItemNodeList.Reverse();
						foreach (XmlNode mergeItemNode in MergeItemNodeList)
						{
							if (mergeItemNode is XmlElement)
							{
								XmlElement mergeItemElement = (XmlElement)mergeItemNode;
								XmlElement cloneItemElement = CloneUtil.cloneElement(_form.XmlDoc, mergeItemElement);
								if (SchemaUtil.canInsertBefore(_form, mainParentElement, cloneItemElement, mainItemElement))
								{
									mainParentElement.InsertBefore(cloneItemElement, mainItemElement);
									mainItemElement = cloneItemElement;
								}
							}
						}
					
					}
				}
				// 2008.7.18 add end
				else
				{
					XmlNode mainItemNode = MainItemNodeList[MainItemNodeList.Count - 1] as XmlNode;
					if (mainItemNode is XmlElement)
					{
						XmlElement mainItemElement = (XmlElement)mainItemNode;
						XmlElement mainParentElement = (XmlElement)mainItemElement.ParentNode;
						// Clones go, in list order, before the element that follows the last main
						// item, so they land right after the main items. When that element is
						// null, InsertBefore appends at the end of the parent.
						XmlElement nextSiblingElement = SchemaUtil.getNextSiblingElement(mainItemNode);
						foreach (XmlNode mergeItemNode in MergeItemNodeList)
						{
							if (mergeItemNode is XmlElement)
							{
								XmlElement mergeItemElement = (XmlElement)mergeItemNode;
								XmlElement cloneItemElement = CloneUtil.cloneElement(_form.XmlDoc, mergeItemElement);
								if (SchemaUtil.canInsertBefore(_form, mainParentElement, cloneItemElement, nextSiblingElement))
								{
									mainParentElement.InsertBefore(cloneItemElement, nextSiblingElement);
								}
							}
						}
						// 把复制出来的元素插入到主数据中
					}
				}
			}
			// 如果原始数据没有记录，但匹配数据有记录，就复制该数据的记录到合并数据中
			else if (MainItemNodeList.Count <= 0 && MergeItemNodeList.Count > 0)
			{
				// With no main items, the parent of the first merge item is located in the form
				// document by its element path. Nothing is inserted if that path is not found
				// there.
				XmlNode mergeItemNode = MergeItemNodeList[0] as XmlNode;
				if (mergeItemNode is XmlElement)
				{
					XmlElement mergeItemElement = mergeItemNode as XmlElement;
					XmlElement parentElement = (XmlElement)mergeItemNode.ParentNode;
					string parentElementPath = DOMUtil.getElementPath(parentElement);
					XmlElement parentElement2 = (XmlElement)DOMUtil.selectANode(
						_form.XmlDoc, parentElementPath, _form.XmlNsResolver);
					if (parentElement2 != null)
					{
						XmlElement cloneItemElement = CloneUtil.cloneElement(_form.XmlDoc, mergeItemElement);
						bool appended = true;
						if (SchemaUtil.getChildElementCount(parentElement2) > 0)
						{
							// The first clone goes before the first child element where the schema
							// allows it. The remaining merge items are cloned and inserted, in
							// order, before that same element without a schema check.
							foreach (XmlNode n in parentElement2.ChildNodes)
							{
								if (n is XmlElement)
								{
									XmlElement ele = (XmlElement)n;
									if (SchemaUtil.canInsertBefore(_form, parentElement2, cloneItemElement, ele))
									{
										parentElement2.InsertBefore(cloneItemElement, ele);
										// 把剩下的按顺序插入
										for (int i = 1; i < MergeItemNodeList.Count; i++)
										{
											XmlNode nn = MergeItemNodeList[i] as XmlNode;
											if (nn is XmlElement)
											{
												XmlElement eEle = (XmlElement)nn;
												XmlElement eCloneItemElement = CloneUtil.cloneElement(_form.XmlDoc, eEle);
												parentElement2.InsertBefore(eCloneItemElement, ele);
											}
										}
										appended = false;
										break;
									}
								}
							}
						}

						// Reached when the parent has no child elements or no position accepted
						// the first clone. Only the first clone needs schema approval to append.
						if (appended && SchemaUtil.canAppendChild(_form, parentElement2, cloneItemElement))
						{
							parentElement2.AppendChild(cloneItemElement);
							// 把剩下的按顺序插入
							for (int i = 1; i < MergeItemNodeList.Count; i++)
							{
								XmlNode nn = MergeItemNodeList[i] as XmlNode;
								if (nn is XmlElement)
								{
									XmlElement eEle = (XmlElement)nn;
									XmlElement eCloneItemElement = CloneUtil.cloneElement(_form.XmlDoc, eEle);
									parentElement2.AppendChild(eCloneItemElement);
								}
							}
						}
					}
				}
			}
		}


		private void delete()
		{
			if (_deletedMainItemNodeList != null)
			{
				foreach (XmlNode deletedNode in _deletedMainItemNodeList)
				{
					// Nodes that are already detached are skipped.
					if (deletedNode.ParentNode != null)
					{
						deletedNode.ParentNode.RemoveChild(deletedNode);
					}
				}
			}
		}
	}
}
