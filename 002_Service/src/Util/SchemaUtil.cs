/*
 * Decides whether a proposed change to a form's XML DOM keeps it schema-valid by making the change
 * on the live document, running SchemaValidation over the whole form, asking whether the parent
 * element is valid, and then undoing the change in a finally block. Any exception thrown during
 * validation counts as "not allowed". The document is really modified while validation runs. The
 * attribute checks accept every change. Small helpers count or walk element siblings and test
 * whether markup lies entirely in the XHTML namespace.
 */
namespace BravoRo.Service.Util
{
    using System;
    using BravoRo.Service.Entity;
    using System.Xml;
    using System.IO;

    /// <summary>
    /// 处理XSD Schema相关的事件
    /// </summary>
    internal class SchemaUtil
    {
        /// <summary>
        /// 决定是否可删除Attribute
        /// </summary>
        public static bool canRemoveAttr(Form form, XmlElement parentElement, 
            XmlAttribute attr)
        {
            //目前没有什么检查
            return true;
        }
        /// <summary>
        /// 决定是否可之指定名称与值的Attribute
        /// </summary>
        public static bool canSetAttr(Form form, XmlElement parentElement,
            XmlAttribute attr)
        {
            // Like canRemoveAttr, every attribute change is accepted without validation.
            return true;
        }

        /// <summary>
        /// 决定是否可以移除某个子节点
        /// </summary>
        public static bool canRemoveChild(Form form, XmlElement parentElement, 
            XmlElement childElement)
        {
            // If childElement is not a direct child of parentElement, nothing is removed or
            // validated and the removal is reported as allowed.
            if (childElement.ParentNode.Equals(parentElement) == false)
            {
                return true;
            }

            //在验证前先备份下一个兄长节点
            XmlNode nextSiblingNode = childElement.NextSibling;

            // The child is detached for real so the validator sees the document as it would be
            // after deletion.
            parentElement.RemoveChild(childElement);
            try
            {
                SchemaValidation sv = new SchemaValidation(form);
                sv.Validate();
                // Only the validity of parentElement decides the answer, not errors elsewhere in
                // the form.
                return sv.IsValid(parentElement);
            }
            catch(Exception)
            {
                // A validator failure is treated the same as an invalid result.
                return false;
            }finally
            {
                //无论是否验证成功，都要恢复父节点
                parentElement.InsertBefore(childElement, nextSiblingNode);
            }
        }

        /// <summary>
        /// 决定是否可在父节点添加指定的子节点
        /// </summary>
        public static bool canAppendChild(Form form, XmlElement parentElement, 
            XmlElement childElement)
        {
            // A trial append that the finally block reverses by removing the child again.
            parentElement.AppendChild(childElement);
            try
            {
                SchemaValidation sv = new SchemaValidation(form);
                sv.Validate();
                return sv.IsValid(parentElement);
            }catch(Exception)
            {
                return false;
            }finally
            {
                // Runs even after return or exception, so the probe never leaves the child
                // attached to parentElement.
                parentElement.RemoveChild(childElement);
            }
        }
        /// <summary>
        /// 决定是否可以在contextElement节点之前插入指定的子节点
        /// </summary>
        public static bool canInsertBefore(Form form, XmlElement parentElement,
            XmlElement beforeElement,XmlElement contextElement)
        {
            // When contextElement is null, InsertBefore appends beforeElement at the end, so the
            // check covers the append case too.
            parentElement.InsertBefore(beforeElement, contextElement);
            try
            {
                SchemaValidation sv = new SchemaValidation(form);
                sv.Validate();
                return sv.IsValid(parentElement);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Removal undoes the trial insert whatever the validation outcome.
                parentElement.RemoveChild(beforeElement);
            }
        }
        /// <summary>
        ///  决定是否可以在contextElement节点之后插入指定的子节点
        /// </summary>
        public static bool canInsertAfter(Form form, XmlElement parentElement,
            XmlElement afterElement, XmlElement contextElement)
        {
            // When contextElement is null, InsertAfter puts afterElement first among
            // parentElement's children.
            parentElement.InsertAfter(afterElement, contextElement);
            try
            {
                SchemaValidation sv = new SchemaValidation(form);
                sv.Validate();
                return sv.IsValid(parentElement);
            }catch(Exception)
            {
                return false;
            }finally
            {
                parentElement.RemoveChild(afterElement);
            }
        }

        /// <summary>
        ///  获取兄弟节点之后的首个元素节点
        /// </summary>
        public static XmlElement getNextSiblingElement(XmlNode itemNode)
        {
            // Starts from the following sibling, so itemNode itself is never returned even if it
            // is an element.
            itemNode = itemNode.NextSibling;

            while (itemNode != null)
            {
                // Text, whitespace, comment and processing-instruction siblings are skipped; for
                // <a/>text<b/> starting at a, the result is b, and null when no element follows.
                if (itemNode is XmlElement)
                {
                    return (XmlElement)itemNode;
                }
                itemNode = itemNode.NextSibling;
            }
            return null;
        }

        /// <summary>
        /// 获取子元素节点的数量
        /// </summary>
        public static int getChildElementCount(XmlElement parentElement)
        {
            int count = 0;
            XmlNodeList childNodeList = parentElement.ChildNodes;
            // Only direct children are counted and non-element nodes are ignored; <p>x<b/><i/></p>
            // gives 2.
            foreach (XmlNode childNode in childNodeList)
            {
                if (childNode is XmlElement)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        ///  是否是XHTML文档 (必须包含<HTML>节点, 且Namespace="http://www.w3.org/1999/xhtml")
        /// </summary>
        public static bool isXhtmlDocument(String xhtml)
        {
            StringReader stringReader = new StringReader(xhtml);
            XmlTextReader textReader = new XmlTextReader(stringReader);
            // No resolver means external DTDs and entities are not fetched while reading.
            textReader.XmlResolver = null;
            bool isXhtml = true;
            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Element)
                {
                    // Every element read must be in the XHTML namespace; one element in another
                    // namespace (or none) makes the result false. Malformed input makes Read throw
                    // instead of returning false.
                    if (textReader.NamespaceURI == null
                        || !textReader.NamespaceURI.Equals("http://www.w3.org/1999/xhtml"))
                    {
                        isXhtml = false;
                        break;
                    }
                }
            }
            textReader.Close();

            return isXhtml;
        }
        /// <summary>
        ///  判断是否是XHTML内容
        /// </summary>
        public static bool isXhtmlContent(string xhtmlContent)
        {
            // Wrapping in a div that declares the XHTML default namespace lets unprefixed
            // fragments such as <b>hi</b> pass, while an element with another namespace still
            // fails.
            String xhtml = "<div xmlns=\"http://www.w3.org/1999/xhtml\">"
            + xhtmlContent + "</div>";
            return isXhtmlDocument(xhtml);
        }
    }
}
