/*
 * Validates the form's XML document against the manifest's schemas and records each failure as a
 * FieldError tied to the node it concerns. Validate uses XmlDocument.Validate when the runtime is
 * version 2 or later and a SchemaSet exists. Otherwise it replays a serialized copy of the
 * document through a validating reader and maps reader positions back to DOM elements with
 * SchemaValidationPosition. A JetIdCache over the document exists for the length of the run.
 * IsValid and GetSchemaErrorList read the collected errors, so they only mean something after
 * Validate, and errors pile up if Validate runs twice on one instance.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    class SchemaValidation
    {
        /// <summary>
        /// Static, so the setting is shared by all instances; when it is true, both validation
        /// paths drop errors on nodes in the XHTML namespace.
        /// </summary>
        public static bool IgnoreXhtmlSchemaValidation = false;

        private Form form;
        private XmlReader reader;
        private SchemaValidationPosition valiPos;

        /// <summary>
        /// Counts the nodes the fallback reader has passed and indexes SchemaValidationPosition; it
        /// starts at -1 so the first counted node is position 0.
        /// </summary>
        private int position = -1;
        /// <summary>
        /// Attribute names that the fallback callback reported while the reader was on an Attribute
        /// node; after the next element is counted, they are looked up on that element and the list
        /// is replaced.
        /// </summary>
        private ArrayList attrList = new ArrayList();
        private ArrayList schemaErrorList = new ArrayList();

        public SchemaValidation(Form frm)
        {
            form = frm;
        }

        public void Validate()
        {
            JetIdCache idCache = new JetIdCache(form.XmlDoc.DocumentElement);
            // XmlDocument.Validate with a schema set needs the version 2 API; without it,
            // validate1 works with either the SchemaSet or the older SchemaCollection.
            if (Environment.Version.Major >= 2 && form.Manifest.SchemaSet != null)
            {
                validate2();
            }
            else
            {
                validate1();
            }
            idCache.reset();
        }

        private void validate2()
        {
            ValidationEventHandler vHandler = new ValidationEventHandler(validate2CallBack);
            // Replaces any schemas the document had with the manifest's set; because a handler is
            // passed, each failure reaches the callback instead of being thrown.
            form.XmlDoc.Schemas = form.Manifest.SchemaSet;
            form.XmlDoc.Validate(vHandler);
        }

        private void validate2CallBack(object sender, ValidationEventArgs args)
        {
            //add error
            if (args.Exception.GetType().Name.Equals("XmlSchemaValidationException"))
            {                
                // The failing node comes from the exception's SourceObject, read by reflection
                // because the type is matched only by name; other exception types add nothing.
                System.Reflection.PropertyInfo pi = args.Exception.GetType().GetProperty("SourceObject");

                XmlNode errNode = pi.GetValue(args.Exception, null) as XmlNode;

                //
                // added for ignoring XHTML elements 2010-08-11
                //
                if (IgnoreXhtmlSchemaValidation && errNode.NamespaceURI != null && errNode.NamespaceURI.Equals("http://www.w3.org/1999/xhtml"))
                {
                    return;
                }

                // Errors on text content are moved to the enclosing element, so the error sits on
                // the field element rather than its text node.
                if (errNode is XmlText && errNode.ParentNode is XmlElement)
                {
                    errNode = errNode.ParentNode;
                }

                //
                // under rich text control, mixed with html and xsl, some elements cannot be validated,
                // it is "no decl for xxx"
                // data inside these handtype control does not count 2008-10-20                
                //       
                if ((errNode is XmlElement)
                && XmlToEditUtil.isBASE64Data(this.form, (XmlElement)errNode))
                {
                    return;
                }

                // The parent is flagged as well when the message names it (see isErrorNode), so
                // both the container and the child show the error.
                schemaErrorList.Add(new FieldError(FieldError.SchemaError, errNode, args.Message));

                //added 2010-2-26
                if (errNode.ParentNode != null
                && errNode.ParentNode is XmlElement
                && isErrorNode(args.Message, errNode.ParentNode.LocalName))
                {
                    schemaErrorList.Add(new FieldError(FieldError.SchemaError, errNode.ParentNode, args.Message));
                }
            }
        }

        /// <summary>
        /// Fallback path that works on a serialized copy of the document. Each node type counted
        /// below moves position in step with SchemaValidationPosition's ordering. End elements,
        /// whitespace and attributes are not counted.
        /// </summary>
        private void validate1()
        {
            valiPos = new SchemaValidationPosition(form.XmlDoc);
            ValidationEventHandler vHandler = new ValidationEventHandler(validate1CallBack);
            try
            {
                reader = createXmlReader(form.XmlDoc, vHandler);

                while (reader.Read())
                {
                    if (XmlNodeType.Element.Equals(reader.NodeType))
                    {
                        // Advances first, so ele is the element the reader has just entered;
                        // queued attribute names found on it become errors on the attribute nodes,
                        // with an empty message.
                        position++;
                        XmlElement ele = valiPos.getElement(position);

                        //----------------------------------------------
                        //check attr
                        if (ele != null)
                        {
                            foreach (string attrName in attrList)
                            {
                                XmlAttribute attrNode = ele.GetAttributeNode(attrName);
                                if (attrNode != null)
                                {
                                    schemaErrorList.Add(new FieldError(FieldError.SchemaError, attrNode, ""));
                                }
                            }
                        }
                        // The queue is emptied even when no element was found at this position, so
                        // attribute names never carry over to a later element.
                        attrList = new ArrayList();
                    }
                    else if (XmlNodeType.Text.Equals(reader.NodeType))
                    {
                        position++;
                    }
                    else if (XmlNodeType.CDATA.Equals(reader.NodeType))
                    {
                        position++;
                    }
                    else if (XmlNodeType.ProcessingInstruction.Equals(reader.NodeType))
                    {
                        position++;
                    }
                    else if (XmlNodeType.Comment.Equals(reader.NodeType))
                    {
                        position++;
                    }
                    else if (XmlNodeType.XmlDeclaration.Equals(reader.NodeType))
                    {
                        position++;
                    }
                    else if (XmlNodeType.DocumentType.Equals(reader.NodeType))
                    {
                        position++;
                    }
                    else if (XmlNodeType.EntityReference.Equals(reader.NodeType))
                    {
                        position++;
                    }
                }
            }
            catch (Exception e)
            {
                // A read failure is logged and ends the pass; any errors collected up to that
                // point are kept.
                FileLog.log(e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Both branches read document.OuterXml, so they validate a string snapshot rather than the
        /// live DOM, which is why positions must be mapped back afterwards. A SchemaSet uses
        /// XmlReaderSettings; without one, the older XmlValidatingReader is given the manifest's
        /// SchemaCollection.
        /// </summary>
        private XmlReader createXmlReader(XmlDocument document, ValidationEventHandler eventHandler)
        {
            if (form.Manifest.SchemaSet != null)
            {
                StringReader stringReader = new StringReader(document.OuterXml);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationEventHandler += new ValidationEventHandler(eventHandler);
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = form.Manifest.SchemaSet;
                XmlReader xRead = XmlReader.Create(stringReader, settings);
                return xRead;
            }
            else
            {
                XmlParserContext pc = new XmlParserContext(null, null, null, XmlSpace.None);
                XmlValidatingReader xRead = new XmlValidatingReader(document.OuterXml, XmlNodeType.Document, pc);
                xRead.ValidationEventHandler += eventHandler;
                xRead.Schemas.Add(form.Manifest.SchemaCollection);             
                return xRead;
            }
        }

        /// <summary>
        /// Runs inside reader.Read(), before the loop has advanced position for the current node.
        /// The reader's current node shows what failed, and position still points at the previously
        /// counted node.
        /// </summary>
        private void validate1CallBack(object sender, ValidationEventArgs args)
        {
            //
            // added for ignoring XHTML elements 2010-08-11
            //
            if (IgnoreXhtmlSchemaValidation && reader.NamespaceURI != null && reader.NamespaceURI.Equals("http://www.w3.org/1999/xhtml"))
            {
                return;
            }

            if (XmlNodeType.Attribute.Equals(reader.NodeType))
            {
                // Errors on xml:lang are never recorded.
                if (!reader.Name.Equals("xml:lang"))
                {
                    attrList.Add(reader.Name);
                }
            }

            if (XmlNodeType.Element.Equals(reader.NodeType))
            {
                // The element being read has not been counted yet, so it sits at position + 1. For
                // example, after three counted nodes position is 2 and this element becomes 3; the
                // name check guards against the map drifting from the reader.
                XmlElement ele = valiPos.getElement(position + 1);
                if (ele != null && ele.Name.Equals(reader.Name))
                {
                    schemaErrorList.Add(new FieldError(FieldError.SchemaError, ele, args.Message));
  
                    //added 2010-2-26
                    if (ele.ParentNode != null
                    && ele.ParentNode is XmlElement
                    && isErrorNode(args.Message, ele.ParentNode.LocalName))
                    {
                        schemaErrorList.Add(new FieldError(FieldError.SchemaError, ele.ParentNode, args.Message));
                    }
                }
            }

            if (XmlNodeType.EndElement.Equals(reader.NodeType))
            {
                // End elements are not counted, so position points at the last counted node: the
                // element itself if it had no counted content, otherwise something inside it. The
                // walk up the parents then finds the nearest ancestor whose name matches the
                // reader's.
                XmlElement ele = valiPos.getElement(position);
                if (ele != null)
                {
                    if (ele.Name.Equals(reader.Name))
                    {

                        //
                        // under rich text control, mixed with html and xsl, some elements cannot be validated,
                        // it is "no decl for xxx"
                        // data inside these handtype control does not count 2008-10-20
                        //
                        if (!XmlToEditUtil.isBASE64Data(this.form, ele))
                        {
                            schemaErrorList.Add(new FieldError(FieldError.SchemaError, ele, args.Message));
                        }
                    }
                    else
                    {
                        XmlNode node = ele.ParentNode;
                        while (node != null && node is XmlElement)
                        {
                            XmlElement eleNode = node as XmlElement;
                            if (eleNode.Name.Equals(reader.Name))
                            {
                                schemaErrorList.Add(new FieldError(FieldError.SchemaError, eleNode, args.Message));
                                break;
                            }
                            node = eleNode.ParentNode;
                        }
                    }
                }
            }

            if (XmlNodeType.Text.Equals(reader.NodeType))
            {
                // The text node is not counted yet, so position usually points at the element
                // holding the text.
                XmlElement ele = valiPos.getElement(position);
                if(ele != null)
                {
                    //
                    // under rich text control, mixed with html and xsl, some elements cannot be validated,
                    // it is "no decl for xxx"
                    // data inside these handtype control does not count 2008-10-20
                    //
                    if (!XmlToEditUtil.isBASE64Data(this.form, ele))
                    {
                        schemaErrorList.Add(new FieldError(FieldError.SchemaError, ele, args.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Finds the local name in the message either after a colon or between quotes, in both
        /// straight single quotes and curly double quotes. The match must start past index 0. For
        /// example, "... element 'ns:item' is not expected" with localName "item" matches ":item'".
        /// </summary>
        private static bool isErrorNode(string message, string localName)
        {
            //solve " http://www.w3.org/2001/XMLSchema:schema Element 
            //':elementName' is not expected. Expected '...
            //added 2010-2-26
            if (message.IndexOf(":" + localName + "'") > 0 ||
                message.IndexOf("'" + localName + "'") > 0 ||
                //chinese
                message.IndexOf(":" + localName + "”") > 0 ||
                message.IndexOf("“" + localName + "”") > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsValid(XmlNode xmlNode)
        {
            foreach (FieldError fieldError in schemaErrorList)
            {
                // XmlNode does not override Equals, so this compares by reference: only the very
                // node recorded in the error counts as invalid.
                if (fieldError.FieldNode.Equals(xmlNode))
                {
                    return false;
                }
            }
            return true;
        }

        public ArrayList GetSchemaErrorList()
        {
            // Each error's JetId is read from its node just before the list is handed out. The
            // live list is returned, not a copy.
            foreach (FieldError fieldError in schemaErrorList)
            {
                //In case of form reloading, jetIdCache should be resetted                  
                fieldError.JetId = DOMUtil.getNodeJetId(fieldError.FieldNode);
            }
            return schemaErrorList;
        }
    }
}
