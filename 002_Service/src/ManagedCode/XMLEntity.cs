/*
 * Adapts a System.Xml XmlEntity to the MSXML-style IXMLDOMEntity interface. The three entity-only
 * members read the wrapped XmlEntity directly. All the generic node members forward to an XMLNode
 * built over the same entity, form and namespace manager. Update re-points an existing wrapper at
 * another entity and rebuilds that delegate. Equality and hashing use the underlying XmlNode, so
 * two wrappers over one node compare equal.
 */
using System;
using System.Xml;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
    public class XMLEntity : IDOMNode, IXMLDOMEntity
	{
		/// <summary>
		/// Kept so that Update can build a replacement XMLNode for the same form.
		/// </summary>
		private Form form;
		private XmlEntity xmlEntity;
		private XmlNamespaceManager nsResolver;
		/// <summary>
		/// Delegate for every generic DOM member; it has to be rebuilt whenever xmlEntity changes,
		/// or reads and edits would still go to the old node.
		/// </summary>
		private XMLNode node;

		public XMLEntity( Form frm, XmlEntity entity, XmlNamespaceManager resolver )
		{
			form = frm;
			xmlEntity = entity;
			nsResolver = resolver;
			node = new XMLNode(
				form, xmlEntity, resolver );
		}

		/// <summary>
		/// The entity is replaced before the delegate is rebuilt, so the new XMLNode wraps the new
		/// node. The cast throws InvalidCastException for a non-null node that is not an XmlEntity.
		/// </summary>
		public void Update( XmlNode xmlNode, XmlNamespaceManager resolver )
		{
			xmlEntity = ( XmlEntity ) xmlNode;
			nsResolver = resolver;
			node = new XMLNode( form, xmlEntity, resolver );
		}

		public XmlNode XmlNode
		{
			get
			{
				return xmlEntity;
			}
		}

		/// <summary>
		/// Factory that maps a null entity to a null wrapper, letting callers convert optional
		/// nodes without their own check; the constructor itself does no null check.
		/// </summary>
		public static XMLEntity createXMLEntity(
			Form frm, XmlEntity entity, XmlNamespaceManager resolver )
		{
			if( entity != null )
			{
				return new XMLEntity( frm, entity, resolver );
			}
			else
			{
				return null;
			}
		}

		public Object publicId
		{
			get
			{
				return xmlEntity.PublicId;
			}
		}

		public Object systemId
		{
			get
			{
				return xmlEntity.SystemId;
			}
		}

		public String notationName
		{
			get
			{
				return xmlEntity.NotationName;
			}
		}

		public IXMLDOMNode selectSingleNode( String queryString )
		{
			return node.selectSingleNode( queryString );
		}

		public IXMLDOMNode cloneNode( bool deep )
		{
			return node.cloneNode( deep );
		}

		public IXMLDOMNode appendChild( IXMLDOMNode newChild )
		{
			return node.appendChild( newChild );
		}

		public IXMLDOMNode removeChild( IXMLDOMNode childNode )
		{
			return node.removeChild( childNode );
		}

		public String text
		{
			set
			{
				node.text = value;
			}
			get
			{
				return node.text;
			}
		}

		public String xml
		{
			get
			{
				return node.xml;
			}
		}

		public String nodeName
		{
			get
			{
				return node.nodeName;
			}
		}

		public String prefix
		{
			get
			{
				return node.prefix;
			}
		}

		public Object nodeValue
		{
			set
			{
				// Concatenating with an empty string converts any object to text before it reaches
				// XMLNode: 5 becomes "5", and null becomes "".
				node.nodeValue = value + "";
			}
			get
			{
				return node.nodeValue;
			}
		}

		public IXMLDOMDocument ownerDocument
		{
			get
			{
				return node.ownerDocument;
			}
		}

		public String baseName
		{
			get
			{
				return node.baseName;
			}
		}

		public String namespaceURI
		{
			get
			{
				return node.namespaceURI;
			}
		}

		public IXMLDOMNamedNodeMap attributes
		{
			get
			{
				return node.attributes;
			}
		}

		public DOMNodeList childNodes
		{
			get
			{
				return node.childNodes;
			}
		}

		public IXMLDOMNode firstChild
		{
			get
			{
				return node.firstChild;
			}
		}

		public bool hasChildNodes()
		{
			return node.hasChildNodes();
		}

		public IXMLDOMNode lastChild
		{
			get
			{
				return node.lastChild;
			}
		}

		public IXMLDOMNode parentNode
		{
			get
			{
				return node.parentNode;
			}
		}

		public IXMLDOMNode nextSibling
		{
			get
			{
				return node.nextSibling;
			}
		}

		public IXMLDOMNode previousSibling
		{
			get
			{
				return node.previousSibling;
			}
		}

		public DOMNodeList selectNodes( String queryString )
		{
			return node.selectNodes( queryString );
		}

		public bool parsed
		{
			get
			{
				return node.parsed;
			}
		}

		public IXMLDOMNode insertBefore( IXMLDOMNode newChild, Object refChild )
		{
			return node.insertBefore( newChild, refChild );
		}

		public IXMLDOMNode replaceChild( IXMLDOMNode newChild, IXMLDOMNode oldChild )
		{
			return node.replaceChild( newChild, oldChild );
		}

		public Object dataType
		{
			get
			{
				return node.dataType;
			}
			set
			{
				node.dataType = value;
			}
		}

		public IXMLDOMNode definition
		{
			get
			{
				return node.definition;
			}
		}

		public DOMNodeType nodeType
		{
			get
			{
				return node.nodeType;
			}
		}

		public Object nodeTypedValue
		{
			get
			{
				return node.nodeTypedValue;
			}
			set
			{
				node.nodeTypedValue = value;
			}
		}

		public String nodeTypeString
		{
			get
			{
				return node.nodeTypeString;
			}
		}

		public bool specified
		{
			get
			{
				return node.specified;
			}
		}

		public String transformNode( IXMLDOMNode stylesheet )
		{
			return node.transformNode( stylesheet );
		}

		public void transformNodeToObject( IXMLDOMNode stylesheet, Object outputObject )
		{
			node.transformNodeToObject( stylesheet, outputObject );
		}
		
		/// <summary>
		/// Any IDOMNode counts, not only XMLEntity, so this wrapper equals a wrapper of another
		/// type that holds the same XmlNode; the comparison is whatever XmlNode.Equals does.
		/// </summary>
		public override bool Equals( Object obj )
		{
			if( obj is IDOMNode )
			{
				IDOMNode jetNode = ( IDOMNode ) obj;
				if( jetNode.XmlNode.Equals( XmlNode ) )
				{
					return true;
				}

				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Hashes the same XmlNode that Equals compares, so wrappers that are equal also hash alike
		/// in sets and dictionaries.
		/// </summary>
		public override int GetHashCode()
		{
			return XmlNode.GetHashCode();
		}
	}
}
