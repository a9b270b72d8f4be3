/*
 * Lookup helpers for script handlers. They find a handler object by path match and a procedure by
 * exact name. They also build or test msoxd_ procedure names from a namespace prefix, local names
 * and a procedure-type suffix. Characters above U+00FF in node names are written as hex codes.
 */
using System;
using System.Xml;
using MSScriptControl;
using System.Text;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for ScriptCodeUtil.
	/// </summary>
	internal class ScriptCodeUtil{
		/// <summary>
		/// The first handler that matches wins. Match must equal the whole path or its tail after a
		/// "/", so "my:b" matches "/my:a/my:b" but not "/my:a/xmy:b".
		/// </summary>
		public static string findHandlerObjectName(Manifest manifest,string path){
			foreach(HandlerObject handlerObject in manifest.HandlerObjectList){
				if(handlerObject.Match.Equals(path)){
					return handlerObject.Object;
				}
				else if (path.EndsWith("/"+handlerObject.Match)){
					return handlerObject.Object;
				}
			}

			return null;
		}


		public static Procedure findProcedure(Procedures procedures,string procName){
			foreach(Procedure procedure in procedures){
				if(procedure.Name.Equals(procName)){
					return procedure;
				}
			}

			return null;
		}


		/// <summary>
		/// Builds names outward from the node and tries each one. For an attribute id on element
		/// field under root, with prefix "my" and type "_T", the names tried are
		/// msoxd_my_id_attr_T, then msoxd_my_field_id_attr_T, then msoxd_my_root_field_id_attr_T.
		/// Only the starting node's prefix is used.
		/// </summary>
		public static Procedure findNodeProcedure(Procedures procedures,XmlNode node, string procType){
			string prefix = node.Prefix;
			if(prefix==null){
				prefix="";
			}

			XmlNode n = node;
			string suffix = procType;
			while(!n.Equals(node.OwnerDocument)){
				if(n is XmlAttribute){
					suffix = "_"+n.LocalName+"_attr"+suffix;
				}
				else{
					suffix = "_"+n.LocalName+suffix;
				}

				string procName = "msoxd_"+prefix+suffix;
				foreach(Procedure procedure in procedures){
					if(procedure.Name.Equals(procName)){
						return procedure;
					}
				}

				if(n is XmlAttribute){
					n = ((XmlAttribute)n).OwnerElement;
				}
				else{
					n = n.ParentNode;
				}
			}

			return null;
		}

		/// <summary>
		/// Checks only the msoxd_ start and the last-step suffix, so any ancestor chain in between
		/// passes. The prefix before ':' in nodeName is dropped.
		/// </summary>
		public static bool maybeMsoxdProcName(string procName, string nodeName, string procType){
			nodeName = toProcName(nodeName);
			string suffix="";
			if(nodeName.StartsWith("@")){
				if(nodeName.IndexOf(":")>0){
					suffix = "_"+ nodeName.Substring(nodeName.IndexOf(":")+1) +"_attr"+procType; 
				}
				else{
					suffix = "_"+ nodeName.Substring(1) +"_attr"+procType; 
				}
			}
			else if(nodeName.IndexOf(":")>0){
				suffix = "_"+ nodeName.Substring(nodeName.IndexOf(":")+1) +procType; 
			}
			else{
				suffix = "_"+ nodeName +procType; 
			}


			if(procName.StartsWith("msoxd_")&&procName.EndsWith(suffix)){
				return true;
			}

			return false;
		}
		

		private static string toProcName(string nodeName){
			string procName="";
			char[] chars=nodeName.ToCharArray();
			foreach(char ch in chars){
				byte[] bytes = System.Text.Encoding.Unicode.GetBytes(ch.ToString());
				// In UTF-16LE, bytes[1] is the high byte. Characters up to U+00FF are kept, and
				// others become "_", four uppercase hex digits and "_", so U+4E2D becomes
				// "_4E2D_".
				if(bytes[1]==0){
					procName = procName+ch;
				}
				else{
					string hight = Convert.ToString(bytes[0], 16);
					if(hight.Length<=1){
						hight = "0"+hight;
					}

					string low = Convert.ToString(bytes[1], 16);
					if(low.Length<=1){
						low = "0"+low;
					}
					string hex = low + hight;
					procName = procName + "_"+hex.ToUpper()+"_";
				}
			}

			return procName;
		}

	}
}
