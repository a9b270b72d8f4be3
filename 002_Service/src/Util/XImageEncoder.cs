/*
 * Moves image content between inline base64 text in a form's XML and stored files. The constructor
 * saves uploaded bytes either through the form's inline file storage or, when there is none, under
 * a fresh GUID folder on disk, and keeps the resulting path plus a base64 copy. restoreImages goes
 * the other way for each xImage binding in the manifest: it takes each value carrying the
 * inline-file prefix, records the node's path in the form's RestoredBASE64NodeTable, and, where
 * needed, loads the bytes and writes them back into the node as base64.
 */
using System;
using System.Text;
using System.IO;
using BravoRo.Service.Entity;
using System.Xml;
using System.Security.Cryptography;
using System.Collections;


namespace BravoRo.Service.Util
{
    internal class XImageEncoder
    {
        private string base64Content;
        private string filePath;

        public XImageEncoder(Form form, string fileName, byte[] fileContent)
        {
            // With storage configured, the storage decides where the file goes and the path it
            // returns is kept as-is.
            if (form.JetContext.InlineFileStorage != null)
            {
                string fullPath = form.JetContext.InlineFileStorage.Cache(fileName, fileContent);
                // archive file to storage
                filePath = fullPath;
            }
            else
            {
                // Without storage and without a disk folder, filePath stays null while
                // base64Content is still filled.
                string dir = PathUtil.getFormInlineFileDiskPath(form);
                if (dir != null)
                {

                    // A new GUID subfolder per upload keeps two files with the same name from
                    // overwriting each other; the file keeps its own name inside it.
                    Guid entire = Guid.NewGuid();
                    string name = entire.ToString();
                    string path = form.HttpContext.Request.MapPath(dir) + Path.DirectorySeparatorChar;
                    path += name;
                    Directory.CreateDirectory(path);
                    path = path + Path.DirectorySeparatorChar + fileName;
                    FileStream file = File.Create(path);
                    file.Write(fileContent, 0, fileContent.Length);
                    file.Close();
                    // filePath is the virtual path dir/guid/fileName with forward slashes, not the
                    // mapped physical path written above.
                    filePath = dir + "/" + name + "/" + fileName;
                }
            }
            base64Content = encodeBASE64( fileContent );
        }


        public string Base64Content
        {
            get
            {
                return base64Content;
            }
        }


        public string FilePath
        {
            get
            {
                return filePath;
            }
        }


        /// <summary>
        /// Encodes block by block with ToBase64Transform: full 3-byte reads go through
        /// TransformBlock, and a short read goes through TransformFinalBlock, which adds padding.
        /// For 4 input bytes, the first block gives 4 characters and the final 1 byte gives 4 more
        /// ending in "==", for 8 in total.
        /// </summary>
        public static string encodeBASE64(byte[] fileContent)
        {
            MemoryStream outStream = new MemoryStream();
            using (BinaryReader br = new BinaryReader(new MemoryStream(fileContent)))
            {
                ToBase64Transform transform = new ToBase64Transform();
                byte[] inBlock = new byte[transform.InputBlockSize];
                byte[] outBlock = new byte[transform.OutputBlockSize];
                // Starting at 1 makes the loop run at least once, so empty input still reaches
                // TransformFinalBlock and the method returns an empty string.
                int lenRead = 1;
                while (lenRead > 0)
                {
                    lenRead = br.Read(inBlock, 0, inBlock.Length);
                    if (lenRead == inBlock.Length)
                    {
                        transform.TransformBlock(inBlock, 0, lenRead, outBlock, 0);
                    }
                    else
                    {
                        // outBlock is replaced by the final result, whose length (0 for an empty
                        // read, else 4) is what gets written.
                        outBlock = transform.TransformFinalBlock(inBlock, 0, lenRead);
                    }
                    outStream.Write(outBlock, 0, outBlock.Length);
                }
            }
            outStream.Close();
            return Encoding.ASCII.GetString(outStream.ToArray());
        }
        











        public static void restoreImages(Form form)
        {
            XmlElement docEle = form.XmlDoc.DocumentElement;
            foreach (XmlToEdit toEdit in form.Manifest.XmlToEditList)
            {
                if (toEdit.Component.Equals(JetConstant.CMP_xImage))
                {
                    XmlNodeList nodeList = DOMUtil.selectNodes(docEle, toEdit.Item, 0, form.XmlNsResolver);
                    foreach (XmlNode node in nodeList)
                    {
                        string value = DOMUtil.getNodeValue(node);
                        if (value.Trim().Length > 0)
                        {
                            // Only values with the inline-file prefix count as stored paths; other
                            // non-blank values, such as existing base64, are left untouched.
                            if (value.StartsWith(JetConstant.xdInlineFile))
                            {
                                value = value.Substring(JetConstant.xdInlineFile.Length, value.Length - JetConstant.xdInlineFile.Length);
                                value = PathUtil.getAbsolutePath(value);

                                // The table is created on first use and maps each node to the
                                // absolute path its content came from.
                                if (form.RestoredBASE64NodeTable == null)
                                {
                                    form.RestoredBASE64NodeTable = new Hashtable();
                                }
                                HashtableUtil.addSafety(form.RestoredBASE64NodeTable, node, value);

                                if (form.JetContext.InlineFileStorage != null)
                                {
                                    // When the storage reports that no restore is needed, the node
                                    // keeps its prefixed path text.
                                    if (InlineFileStorageUtil.NeedsRestore(form))
                                    {
                                        // restored images
                                        byte[] fileContent = form.JetContext.InlineFileStorage.Restore(value);
                                        DOMUtil.setNodeValue(node, encodeBASE64(fileContent));
                                    }
                                }
                                else
                                {
                                    // Without storage, the virtual path is mapped to a physical
                                    // file that is read whole.
                                    string path = form.HttpContext.Request.MapPath(value);
                                    FileStream imageFile = File.OpenRead(path);
                                    byte[] fileContent = new byte[imageFile.Length];
                                    imageFile.Read(fileContent, 0, fileContent.Length);
                                    imageFile.Close();
                                    DOMUtil.setNodeValue(node, encodeBASE64(fileContent));
                                }

                                // Any xsi:nil marker is removed from prefixed elements, whether or
                                // not their content was replaced.
                                if (node is XmlElement)
                                {
                                    XmlElement element = node as XmlElement;
                                    element.RemoveAttribute("nil", JetConstant.URI_XSI);
                                }
                            }
                        }
                        else
                        {
                            // Blank values are marked xsi:nil="true" on elements; blank attributes
                            // are left as they are.
                            if (node is XmlElement)
                            {
                                XmlElement element = node as XmlElement;
                                XmlAttribute nilAttr = form.XmlDoc.CreateAttribute("xsi", "nil", JetConstant.URI_XSI);
                                nilAttr.Value = "true";
                                element.SetAttributeNode(nilAttr);
                            }
                        }
                    }
                }
            }
        }

    }
}
