/*
 * Groups what is known about one schema file: its source CAB file, parsed document, namespace
 * resolver, target namespace, and three lists named container, child and import. It only stores
 * values. Formated starts false and every reference field starts null until a caller sets it.
 */
using System.Collections;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	public class SchemaLink
	{
		private CABFile cabFile;
		private XmlDocument schemaDoc;
		private NamespaceResolver nsResolver;

		/// <summary>
		/// Nothing in this class reads or changes this flag apart from its accessors.
		/// </summary>
		private bool formated = false;

		private ArrayList containerList;
		private ArrayList childList;
		private ArrayList importList;

		private string targetNamespace;
		public CABFile CabFile
		{
			get
			{
				return cabFile;
			}
			set
			{
				cabFile = value;
			}
		}
		public XmlDocument SchemaDoc
		{
			get
			{
				return schemaDoc;
			}
			set
			{
				schemaDoc = value;
			}
		}
		public NamespaceResolver NsResolver
		{
			get
			{
				return nsResolver;
			}
			set
			{
				nsResolver = value;
			}
		}
		
		public bool Formated
		{
			get
			{
				return formated;
			}
			set
			{
				formated = value;
			}
		}
		public ArrayList ContainerList
		{
			get
			{
				return containerList;
			}
			set
			{
				containerList = value;
			}
		}	
		public ArrayList ChildList
		{
			get 
			{ 
				return childList;
			}
			set
			{
				childList = value;
			}
		}
		public ArrayList ImportList
		{
			get
			{
				return importList;
			}
			set
			{
				importList = value;
			}
		}
		public string TargetNamespace
		{
			get 
			{ 
				return targetNamespace;
			}
			set 
			{
				targetNamespace = value;
			}
		}
	}
}
