/*
 * Exposes the major version of the form's manifest to XPath evaluation by returning code1 of the
 * product version held by the form given at construction.
 */
using System;
using System.Xml.XPath;
using BravoRo.Service.Entity;


namespace BravoRo.Service.Util
{
	/// <summary>
	/// ´ËÀà¶¨ÒåÕë¶ÔipAppÃüÃû¿Õ¼äµÄº¯Êý¡£
	/// </summary>
	public class ExtIpAppFunction
	{
		private Form form;

		public ExtIpAppFunction(Form frm)
		{
			form = frm;
		} 


		/// <summary>
		/// È¡µÃÖ÷°æ±¾ºÅ
		/// </summary>
		/// <returns></returns>
		public Int64 GetMajorVersion()
		{
			return form.Manifest.ProductVersion.code1;
		}
	}
}
