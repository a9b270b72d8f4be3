/*
 * Turns BASE64 pictures in the form document into stored files and rewrites each node's value as
 * an inline file reference. cacheImages finds the nodes of each xImage entry and passes cacheImage
 * to XFileAttachmentDecoder.cacheNode, which decides whether a node is stored and sets its new
 * value. cacheImage decodes the bytes, names the file from a new GUID and an extension chosen by
 * the leading bytes, then stores it with cacheInlineFile.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    /// <summary>
    /// decode BASE64 pictures into inline files (the reverse of XImageEncoder)
    /// </summary>
    internal class XImageDecoder
    {
        /// <summary>
        /// cache the pictures of all inline picture nodes as inline files
        /// </summary>
        public static void cacheImages(Form form)
        {
            XmlElement docEle = form.XmlDoc.DocumentElement;
            foreach (XmlToEdit toEdit in form.Manifest.XmlToEditList)
            {
                if (toEdit.Component.Equals(JetConstant.CMP_xImage))
                {
                    XmlNodeList nodeList = DOMUtil.selectNodes(docEle, toEdit.Item, 0, form.XmlNsResolver);
                    foreach (XmlNode node in nodeList)
                    {
                        XFileAttachmentDecoder.cacheNode(form, node, delegate(string base64) { return cacheImage(form, base64); });
                    }
                }
            }
        }

        private static string cacheImage(Form form, string base64)
        {
            byte[] fileContent;
            try
            {
                fileContent = Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                // Raising ObtaLioException lets cacheNode leave a non-BASE64 value as it is
                // instead of failing the whole pass.
                throw new ObtaLioException("picture is not BASE64", "XID01");
            }
            // A fresh GUID keeps pictures from sharing a name; content with no matching prefix
            // gets no extension, leaving just the GUID.
            string fileName = Guid.NewGuid().ToString() + getExtension(fileContent);
            return XFileAttachmentDecoder.cacheInlineFile(form, fileName, fileContent);
        }

        /// <summary>
        /// the file extension of a picture, from its leading bytes
        /// </summary>
        private static string getExtension(byte[] image)
        {
            if (startsWith(image, 0x89, 0x50, 0x4E, 0x47))
            {
                return ".png";
            }
            if (startsWith(image, 0x47, 0x49, 0x46, 0x38))
            {
                return ".gif";
            }
            if (startsWith(image, 0xFF, 0xD8, 0xFF))
            {
                return ".jpg";
            }
            if (startsWith(image, 0x42, 0x4D))
            {
                return ".bmp";
            }
            if (startsWith(image, 0x49, 0x49, 0x2A, 0x00) || startsWith(image, 0x4D, 0x4D, 0x00, 0x2A))
            {
                return ".tif";
            }
            return "";
        }

        private static bool startsWith(byte[] bytes, params int[] prefix)
        {
            // Content shorter than the prefix, such as an empty value, returns false instead of
            // indexing past its end.
            if (bytes.Length < prefix.Length)
            {
                return false;
            }
            for (int i = 0; i < prefix.Length; i++)
            {
                if (bytes[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
