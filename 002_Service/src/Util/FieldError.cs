/*
 * Records one validation error on an XML field node: its kind as a string, a description and an
 * optional id. SchemaError, ConditionError and ProgramError are the named kind values.
 */
using System.Xml;

namespace BravoRo.Service.Util
{
	public class FieldError
	{
		public static string SchemaError = "schema";
		public static string ConditionError = "condition";
		public static string ProgramError = "program";

		private XmlNode fieldNode;
		private string jetId;
		private string errorType;
		private string description;

		/// <summary>
		/// Not set by either constructor; stays null until assigned through ProgramErrorObject.
		/// </summary>
		private object programErrorObject;

		/// <summary>
		/// This constructor leaves JetId null; the four-argument form sets it.
		/// </summary>
		public FieldError(string errType, XmlNode xNode, string desc)
		{
			errorType = errType;
			fieldNode = xNode;
			description = desc;
		}
		public FieldError(string errType, XmlNode xNode, string id, string desc)
		{
			errorType = errType;
			fieldNode = xNode;
			description = desc;
			jetId = id;
		}
		public object ProgramErrorObject
		{
			get
			{
				return programErrorObject;
			}
			set
			{
				programErrorObject = value;
			}
		}
		public string ErrorType
		{
			get
			{
				return errorType;
			}
			set 
			{
				errorType = value;
			}
		}
		public string JetId
		{
			get
			{
				return jetId;
			}
			set
			{
				jetId = value;
			}
		}
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		public XmlNode FieldNode
		{
			get
			{
				return fieldNode;
			}
			set
			{
				fieldNode = value;
			}
		}
	}
}
