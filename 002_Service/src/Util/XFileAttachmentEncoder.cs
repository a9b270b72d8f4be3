/*
 * Saves an uploaded file and builds a Base64 attachment record of it. The constructor stores the
 * bytes in the context's InlineFileStorage when one is configured, or else in a new folder under
 * the form's inline file directory. FilePath records where the bytes went, and Base64Content holds
 * the encoded record either way. restoreFiles does the reverse for editing: bound attachment nodes
 * that hold an inline file reference get their Base64 record back, and empty ones are marked
 * xsi:nil.
 */
using System;
using System.Xml;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.IO;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// encode a file attachment to BASE64
	/// </summary>
	internal class XFileAttachmentEncoder
	{
		/// <summary>
		/// The attachment record built by encodeBASE64, already as Base64 text.
		/// </summary>
		private string base64Content;
        /// <summary>
        /// The storage URI, the virtual path of the disk copy, or null when neither store is
        /// available.
        /// </summary>
        private string filePath;

		public XFileAttachmentEncoder(Form form, string fileName, byte[] fileContent)
		{
            // A configured InlineFileStorage takes precedence over disk, and its Cache result
            // becomes FilePath.
            if (form.JetContext.InlineFileStorage != null)
            {
                //Save as a inline file
                string inlineFileUri = form.JetContext.InlineFileStorage.Cache(fileName, fileContent);
                filePath = inlineFileUri;
            }
            else
            {
                string inlineFileBaseDir = PathUtil.getFormInlineFileDiskPath(form);
                if (inlineFileBaseDir != null)
                {
                    //Save as a local file
                    Guid guid = Guid.NewGuid();
                    // A fresh GUID folder per upload keeps files with the same name apart.
                    string inlineDir = guid.ToString();
                    string inlineFilePath = form.HttpContext.Request.MapPath(inlineFileBaseDir) + Path.DirectorySeparatorChar + inlineDir;
                    Directory.CreateDirectory(inlineFilePath);
                    // Only the last segment of fileName is kept, so a client path such as
                    // C:\docs\a.txt is stored as a.txt.
                    string localFileName = Path.GetFileName(fileName);
                    inlineFilePath += Path.DirectorySeparatorChar + localFileName;
                    FileStream fileStream = File.Create(inlineFilePath);
                    BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                    binaryWriter.Write(fileContent);

                    binaryWriter.Close();
                    fileStream.Close();
                    // Built from the unmapped base, so FilePath is a virtual path such as
                    // base/GUID/a.txt that restoreFiles can map again.
                    filePath = inlineFileBaseDir + "/" + inlineDir + "/" + localFileName;
                }
            }

			// The record is produced whichever store was used, even when nothing was saved.
			base64Content = encodeBASE64(fileName, fileContent);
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
		/// encodeBASE64
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="fileContent"></param>
		/// <returns></returns>
		private static string encodeBASE64(string fileName, byte[] fileContent)
		{
			MemoryStream memoryStream = new MemoryStream();
			// The name length counts the characters plus one terminator, which matches the two
			// zero bytes written after the UTF-16 name.
			uint wszFileNameLength = (uint)(fileName.Length + 1);
			byte[] fileNameBytes = UnicodeEncoding.Unicode.GetBytes(fileName);
			using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
			{
				// Layout, little-endian: four fixed marker bytes, three fixed uint32 values, the
				// content length, the name length, the UTF-16 name, a UTF-16 zero terminator, then
				// the content. For a.txt that is 24 + 10 + 2 = 36 bytes before the content.
				binaryWriter.Write((byte)199);
				binaryWriter.Write((byte)73);
				binaryWriter.Write((byte)70);
				binaryWriter.Write((byte)65);
				binaryWriter.Write(20u);
				binaryWriter.Write(1u);
				binaryWriter.Write(0u);
				binaryWriter.Write((uint)fileContent.Length);
				binaryWriter.Write(wszFileNameLength);
				binaryWriter.Write(fileNameBytes);
				binaryWriter.Write((byte)0);
				binaryWriter.Write((byte)0);
				binaryWriter.Write(fileContent);
			}
			// The using block has already closed memoryStream, which MemoryStream.ToArray still
			// allows.
			byte[] xFileAttachmentBytes = memoryStream.ToArray();

			MemoryStream stream = new MemoryStream();
			using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(xFileAttachmentBytes)))
			{
				// Read the data out of the file in chunks, encode that chunk, and append it to the file.
				ToBase64Transform encoder = new ToBase64Transform();
				// ToBase64Transform takes 3-byte input blocks and yields 4-character output
				// blocks.
				byte[] thisPage = new byte[encoder.InputBlockSize];
				byte[] outputBuffer = new byte[encoder.OutputBlockSize];
				// Do everything except the last block.
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					// A memory stream returns a short read only at its end, so a short read marks
					// the final block. TransformFinalBlock pads that block, and the following
					// zero-byte read adds nothing and ends the loop. A 38-byte record gives 12
					// full blocks plus a 2-byte final block: 52 characters.
					bytesRead = binaryReader.Read(thisPage, 0, thisPage.Length);
					if (bytesRead == thisPage.Length)
					{
						encoder.TransformBlock(thisPage, 0, bytesRead, outputBuffer, 0);
					}
					else
					{
						outputBuffer = encoder.TransformFinalBlock(thisPage, 0, bytesRead);
					}
					stream.Write(outputBuffer, 0, outputBuffer.Length);
				}
			}
			stream.Close();
			// Base64 output is pure ASCII, so reading the bytes as ASCII gives the text unchanged.
			return System.Text.Encoding.ASCII.GetString(stream.ToArray());
		}

        /// <summary>
        /// restore cached files for editing
        /// </summary>
        /// <param name="form"></param>
        public static void restoreFiles(Form form)
        {
            // Walks every node bound to an xFileAttachment control in the manifest's edit list.
            XmlElement documentElement = form.XmlDoc.DocumentElement;
            foreach (XmlToEdit xmlToEdit in form.Manifest.XmlToEditList)
            {
                if (xmlToEdit.Component.Equals(JetConstant.CMP_xFileAttachment))
                {
                    XmlNodeList nodeList = DOMUtil.selectNodes(documentElement, xmlToEdit.Item, 0, form.XmlNsResolver);
                    foreach (XmlNode node in nodeList)
                    {
                        string val = DOMUtil.getNodeValue(node);
                        if (val.Trim().Length > 0)
                        {
                            // Values without the xdInlineFile prefix, such as Base64 already in
                            // place, are left as they are.
                            if (val.StartsWith(JetConstant.xdInlineFile))
                            {
                                // The prefix is stripped and the rest resolved to an absolute
                                // path. The node and that path are recorded in
                                // RestoredBASE64NodeTable, which is created on first use.
                                val = val.Substring(JetConstant.xdInlineFile.Length,
                                    val.Length - JetConstant.xdInlineFile.Length);
                                val = PathUtil.getAbsolutePath(val);
                                if (form.RestoredBASE64NodeTable == null)
                                {
                                    form.RestoredBASE64NodeTable = new Hashtable();
                                }
                                HashtableUtil.addSafety(form.RestoredBASE64NodeTable, node, val);
                                string base64Content;
                                if (form.JetContext.InlineFileStorage != null)
                                {
                                    // With storage configured, content is fetched only when
                                    // NeedsRestore says so. Otherwise the node keeps its
                                    // reference, though it is still recorded in the table.
                                    if (InlineFileStorageUtil.NeedsRestore(form))
                                    {
                                        byte[] content = form.JetContext.InlineFileStorage.Restore(val);
                                        base64Content = encodeBASE64(form.JetContext.InlineFileStorage.GetName(val), content);
                                        DOMUtil.setNodeValue(node, base64Content);
                                    }
                                }
                                else
                                {
                                    //Read the local file and make the base64 content
                                    string localPath = form.HttpContext.Request.MapPath(val);
                                    // Without storage, the path is mapped to disk and the whole
                                    // file is read; the record carries the file's own name.
                                    FileStream str = File.OpenRead(localPath);
                                    byte[] content = new byte[str.Length];
                                    str.Read(content, 0, content.Length);
                                    str.Close();
                                    base64Content = encodeBASE64(Path.GetFileName(localPath), content);
                                    DOMUtil.setNodeValue(node, base64Content);
                                }

                                // A filled element must not stay marked xsi:nil.
                                if (node is XmlElement)
                                {
                                    XmlElement ele = node as XmlElement;
                                    ele.RemoveAttribute("nil", JetConstant.URI_XSI);
                                }
                            }
                        }
                        else
                        {
                            if (node is XmlElement)
                            {
                                XmlElement ele = node as XmlElement;
                                // An empty element is marked xsi:nil="true" unless its name is
                                // listed in the manifest's table of non-nillable Base64 types.
                                if (form.Manifest.NonNillableBASE64SchemaTypeTable == null ||
                                    !form.Manifest.NonNillableBASE64SchemaTypeTable.Contains(ele.Name))
                                {
                                    XmlAttribute attr = form.XmlDoc.CreateAttribute("xsi", "nil", JetConstant.URI_XSI);
                                    attr.Value = "true";
                                    ele.SetAttributeNode(attr);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
