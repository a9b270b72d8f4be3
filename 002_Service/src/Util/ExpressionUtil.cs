/*
 * String helpers for expressions. They check whether an expression names a node as a whole token
 * or calls a named data source, extract the last step name of a path, and remove Nz wrapper calls
 * when running on a runtime older than major version 2.
 */
using System;
using System.Text;

namespace BravoRo.Service.Util{
	/// <summary>
	/// Summary description for ExpressionUtil.
	/// </summary>
	public class ExpressionUtil{
		public static string Nz = "xdMath:Nz(";
		/// <summary>
		/// Finds each occurrence of nodeName and accepts it only if the next character is not an
		/// XML name character or the match reaches the end of the string. The character before a
		/// match is never checked.
		/// </summary>
		public static bool exprContainingNode(string expr, string nodeName){
			char[] chars = expr.ToCharArray();
			int j = expr.IndexOf(nodeName,0);
			while(j>=0){
				if(j+nodeName.Length<expr.Length){
					char post = chars[j+nodeName.Length];
					if(StringUtil.isXmlNameChar(post)){
						j = expr.IndexOf(nodeName,j+nodeName.Length);
					}
					else{
						return true;
					}
				}
				else{
					
					return true;
				}
			}

			return false;
		}


		public static bool exprContainingDataSource(string expr, string dsName){
			if(expr.IndexOf("xdXDocument:GetDOM(\"" + dsName + "\")")>=0){
				return true;
			}else{
				return false;
			}
		}



		/// <summary>
		/// Cuts off a trailing predicate, then returns the text after the last slash, so
		/// "/my:a/my:b[1]" becomes "/my:a/my:b" and then "my:b". A path whose only slash is at
		/// position 0, such as "/a", is returned whole.
		/// </summary>
		public static string parseTargetNodeName(string path){
			int pos = path.LastIndexOf("/");
			int pos0 = path.LastIndexOf("[");
			if(pos0>0){
				if(pos0>pos){
					path = path.Substring(0,pos0);
					pos = path.LastIndexOf("/");
				}
			}
			
			if(pos>0){
				return path.Substring(pos+1);
			}
			
			return path;
		}



		public static string formatExpression(string expression){
			string exprFormatted = formatNz(expression);
			return exprFormatted;
		}
		

		private static string formatNz(string expression){
			//.net >=2.0 yet supported
			if(Environment.Version.Major>=2){
				return expression;
			}

			int pos = expression.IndexOf(ExpressionUtil.Nz);			
			//xdMath:Nz has not found, return direct.
			if(pos<0){
				return expression;
			}

			StringBuilder expr = new StringBuilder(expression);
			int lenNz = ExpressionUtil.Nz.Length;
			while(pos>=0){				
				//remove xdMath:Nz(
				expr.Remove(pos,lenNz);
				
				// Scans forward from the removed prefix while counting nested brackets, and
				// deletes the first ')' at depth zero, which closes the Nz call. For example,
				// "xdMath:Nz(a+(b))*2" becomes "a+(b)*2".
				int brackNum=0;
				for(int i=pos;i<expr.Length;i++){
					char ch = expr[i];
					if(ch==')'){
						if(brackNum==0){
							expr.Remove(i,1);
							break;
						}
						else{
							brackNum--;
						}
					}
					
					if(ch=='('){
						brackNum++;
					}
				}
				
				
				// Open brackets left over mean the call never closed, so the original expression
				// is returned. A call with no ')' at all leaves the depth at zero and is simply
				// unwrapped.
				if(brackNum!=0){
					//unknow expression, return original.
					return expression;
				}
				else{
					pos = expr.ToString().IndexOf(ExpressionUtil.Nz);
				}
			}
			
			return expr.ToString();
		}


	}
}
