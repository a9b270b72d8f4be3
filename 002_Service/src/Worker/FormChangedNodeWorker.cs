/*
 * Resolves the form's ValueChangeId to the node it names. Ids starting with "_s_" belong to an SDS
 * data document and are resolved by checkSDSChangedNode; all others are looked up in the form
 * document by checkChangedNode, which can also reformat the found node.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	internal class FormChangedNodeWorker
	{
		public static void checkSDSChangedNode(Form form)
		{
			if(form.ValueChangeId==null) return;
			if(form.ValueChangeId.StartsWith("_s_"))
			{
				String jetId=FieldUtil.getPureJetId(form.ValueChangeId);
				XmlDocument sdsDateDoc=SDSUpdater.findSDSDataDoc(form, jetId);

				if(sdsDateDoc !=null)
				{
					form.ValueChangeNode=DOMUtil.findNodeByJetId(sdsDateDoc, jetId);
					if(form.ValueChangeNode==null) throw new ObtaLioException("Cannot find SDS ValueChangeNode.", "FVVCDW01");
				}
				else throw new ObtaLioException("Cannot find SDS Document.", "FVVCDW02");
			}	
		}

		public static void checkChangedNode(Form form)
		{
			String xdocUpdateId=(String)form.ParamTable[JetConstant.XDOC_PARAM_UPDATE_ID];
			// A non-empty update-id request parameter overrides any ValueChangeId already set.
			if(xdocUpdateId!=null && xdocUpdateId.Length>0)  form.ValueChangeId=xdocUpdateId;

			if(form.ValueChangeId==null) return;

			if(!form.ValueChangeId.StartsWith("_s_"))
			{
				// An id with no matching node leaves ValueChangeNode null without an error, unlike
				// the SDS path.
				form.ValueChangeNode=DOMUtil.findNodeByJetId(form, form.ValueChangeId);
				if(form.ValueChangeNode !=null)
				{
					String xdocUpdateFormat=(String)form.ParamTable[JetConstant.XDOC_PARAM_UPDATE_FORMAT];
					if(xdocUpdateFormat !=null && xdocUpdateFormat.Length>0)
					{
						String[] xdFormat=parseFormat(xdocUpdateFormat);
						if(xdFormat !=null)
						{
							bool flag=false;
							String formatFlag=(String)form.ParamTable[JetConstant.XDOC_PARAM_XML_VALUE_FORMATTED];
							if(formatFlag !=null && formatFlag.Equals("1")) flag=true;

							ExtXdFormattingFunction.formatNode(form, form.ValueChangeNode, DOMUtil.getNodeValue(form.ValueChangeNode), xdFormat[0], xdFormat[1], true, flag);
						}
					}
				}
			}
		}

		private static String[] parseFormat(String format)
		{
			int index=format.IndexOf("\",\"");
			if (index <0) return null;
			// Expects two formats, each in double quotes, separated by a comma; for "date","short"
			// the separator is at index 5, so the substrings from 1 to 4 and from 8 to 12 give
			// date and short.
			String nodeFormat=format.Substring(1, index-1);
			String valueFormat=format.Substring(index+3, format.Length-1-(index+3));

			String[] results=new String[2];
			results[0]=nodeFormat;
			results[1]=valueFormat;
			return results;
		}
	}
}
