/*
 * Gives childless elements in the form's HTML an empty text node, so they are written with an
 * explicit end tag instead of in self-closing form. Setting InnerText on an XmlElement appends a
 * text node even for an empty string. The br elements are left alone, as are the inputs directly
 * under the element whose id equals JetConstant.FormId.
 */
using System;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Xml;

namespace BravoRo.Service.Worker
{
    class FormFormatEmptyElementWorker
    {
         public static void formatEmptyElement(Form form){
            XmlDocument doc = form.HtmlDoc;
            XmlElement root = doc.DocumentElement;
            
            XmlNodeList list = DOMUtil.selectNodes(root, "//*",0, form.HtmlNsResolver); 
            XmlElement mergerElement=null;
            foreach (XmlElement e in list) 
            { 
                if(!e.HasChildNodes)
                {
                    XmlElement parentElement = e.ParentNode as XmlElement;
                    // The first childless input found directly under the form-id element fixes
                    // that element as mergerElement. From then on, every childless child of it is
                    // skipped, and the id test is not made again.
                    if (mergerElement != null) 
                    {
                        if (parentElement.Equals(mergerElement)) 
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (parentElement.GetAttribute("id").Equals(JetConstant.FormId) && e.Name.Equals(JetConstant.HTML_input))
                        {
                            mergerElement = parentElement;
                            continue;
                        }
  
                    }                    
                    if (!e.Name.ToLower().Equals("br"))
                    {
                        e.InnerText = "";                    
                    }
                }
            }             
        }
    }
}
