/*
 * Removes associated-entity records from a form's XML. It finds the context node by the jet id
 * passed in the form parameters, moves to its pc:BDCAssociatedEntity child, and deletes each
 * pc:BDCEntity whose EntityId1 text is empty or equals the entity id parameter. If the context
 * node is not found, nothing changes.
 */
namespace BravoRo.Service.Worker
{
    using System;
    using System.Xml;
    using System.Collections;
    using BravoRo.Service.Entity;
    using BravoRo.Service.Util;

    internal class EXIDeleteItemWorker
    {
        public static void deleteItem(Form form)
        {
            string contextId = form.ParamTable["xdoc_param_exi_context_id"] as string;
            XmlElement ctx = DOMUtil.findNodeByJetId(form, contextId) as XmlElement;

            if (ctx != null)
            {
                ctx = DOMUtil.selectOneNode(ctx, "pc:BDCAssociatedEntity",
                    form.XmlNsResolver) as XmlElement;

                //entity's Name
                string entityName = form.ParamTable["xdoc_param_exi_entity_id"] as string;
                string expression = "pc:BDCEntity/pc:EntityId1";

                new ArrayList();
                XmlNodeList nodes = DOMUtil.selectNodes(ctx, expression,
                    0, form.XmlNsResolver);
                string value;

                foreach (XmlElement node in nodes)
                {
                    value = node.InnerText.Trim();
                    // Blank ids are removed whatever entity was requested.
                    if (value.Length <= 0)
                    {
                        // The parent pc:BDCEntity is removed, not just the id element.
                        ctx.RemoveChild(node.ParentNode);
                        continue;
                    }

                    if (value.Equals(entityName))
                    {
                        ctx.RemoveChild(node.ParentNode);
                    }
                }
            }
        }
    }
}
