using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// decode a BASE64 file attachment (the reverse of XFileAttachmentEncoder)
	/// </summary>
	internal class XFileAttachmentDecoder
	{
		private static byte[] Signature = { 199, 73, 70, 65 };

		private string fileName;
		private byte[] decodedAttachment;
		private string filePath;

		/// <summary>
		/// Decodes a node value: the InfoPath attachment format in BASE64, or an inline file reference
		/// (xdInlineFile + url) whose file is read back. With cacheFile the decoded file is stored as an inline file.
		/// </summary>
		public XFileAttachmentDecoder(Form form, string base64, bool cacheFile)
		{
			// A value already replaced by an inline reference is read back from storage or disk
			// rather than decoded.
			if (base64.StartsWith(JetConstant.xdInlineFile))
			{
				restoreInlineFile(form, base64.Substring(JetConstant.xdInlineFile.Length));
			}
			else
			{
				decodeBASE64(base64);
			}
			// filePath stays null when cacheFile is false or when inline files are not configured.
			if (cacheFile)
			{
				filePath = cacheInlineFile(form, fileName, decodedAttachment);
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}
		}

		public int FileSize
		{
			get
			{
				return decodedAttachment.Length;
			}
		}

		public byte[] DecodedAttachment
		{
			get
			{
				return decodedAttachment;
			}
		}

		/// <summary>
		/// header: signature C7 49 46 41, header size 20, version 1, reserved 0, file size,
		/// file name length in characters with the terminating null; then the UTF-16 file name, null, and the file bytes.
		/// </summary>
		private void decodeBASE64(string base64)
		{
			byte[] bytes;
			try
			{
				bytes = Convert.FromBase64String(base64);
			}
			catch (FormatException)
			{
				throw new ObtaLioException("file attachment is not BASE64", "XFAD01");
			}
			using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(bytes)))
			{
				try
				{
					byte[] signature = binaryReader.ReadBytes(Signature.Length);
					for (int i = 0; i < Signature.Length; i++)
					{
						// ReadBytes returns fewer bytes at the end of the stream instead of
						// throwing, so a short read is checked here too.
						if (signature.Length != Signature.Length || signature[i] != Signature[i])
						{
							throw new ObtaLioException("invalid file attachment header", "XFAD02");
						}
					}
					uint headerSize = binaryReader.ReadUInt32();
					binaryReader.ReadUInt32(); // version
					binaryReader.ReadUInt32(); // reserved
					uint fileSize = binaryReader.ReadUInt32();
					uint wszFileNameLength = binaryReader.ReadUInt32();
					// A zero name length would leave no room for the terminating null dropped
					// below.
					if (headerSize != 20 || wszFileNameLength == 0)
					{
						throw new ObtaLioException("invalid file attachment header", "XFAD02");
					}
					// The length counts UTF-16 characters, so the bytes are twice that: "a.txt"
					// plus null is 6 characters, 12 bytes.
					byte[] fileNameBytes = binaryReader.ReadBytes((int)wszFileNameLength * 2);
					decodedAttachment = binaryReader.ReadBytes((int)fileSize);
					// Both ReadBytes calls return short arrays on truncated input, so their
					// lengths are compared with the header values.
					if (fileNameBytes.Length != wszFileNameLength * 2 || decodedAttachment.Length != fileSize)
					{
						throw new ObtaLioException("file attachment is truncated", "XFAD03");
					}
					// the name may carry the client's path, with either separator
					string name = UnicodeEncoding.Unicode.GetString(fileNameBytes, 0, fileNameBytes.Length - 2);
					// With no separator, LastIndexOfAny gives -1 and the whole name is kept.
					fileName = name.Substring(name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
				}
				catch (EndOfStreamException)
				{
					throw new ObtaLioException("file attachment is truncated", "XFAD03");
				}
			}
		}

		private void restoreInlineFile(Form form, string url)
		{
			url = PathUtil.getAbsolutePath(url);
			if (form.JetContext.InlineFileStorage != null)
			{
				decodedAttachment = form.JetContext.InlineFileStorage.Restore(url);
				fileName = form.JetContext.InlineFileStorage.GetName(url);
			}
			else
			{
				string localPath = form.HttpContext.Request.MapPath(url);
				decodedAttachment = File.ReadAllBytes(localPath);
				fileName = Path.GetFileName(localPath);
			}
		}

		/// <summary>
		/// Stores a file through the inline file storage, or under the form's inline file folder;
		/// returns its url, or null when inline files are not configured.
		/// </summary>
		internal static string cacheInlineFile(Form form, string fileName, byte[] fileContent)
		{
			if (form.JetContext.InlineFileStorage != null)
			{
				return form.JetContext.InlineFileStorage.Cache(fileName, fileContent);
			}
			string inlineFileBaseDir = PathUtil.getFormInlineFileDiskPath(form);
			if (inlineFileBaseDir == null)
			{
				return null;
			}
			// A new GUID folder per file keeps attachments with the same name from overwriting
			// each other. GetFileName drops any folder part of the given name.
			string inlineDir = Guid.NewGuid().ToString();
			string inlineFilePath = form.HttpContext.Request.MapPath(inlineFileBaseDir) + Path.DirectorySeparatorChar + inlineDir;
			Directory.CreateDirectory(inlineFilePath);
			string localFileName = Path.GetFileName(fileName);
			File.WriteAllBytes(inlineFilePath + Path.DirectorySeparatorChar + localFileName, fileContent);
			return inlineFileBaseDir + "/" + inlineDir + "/" + localFileName;
		}

		/// <summary>
		/// Replaces a BASE64 node value by the inline file reference xdInlineFile + url, cacheFile storing
		/// the decoded value and returning its url. A node restored from an inline file in this request
		/// and not changed since gets its former url back; a value that cannot be decoded is left alone. The BASE64 value is kept in form.CachedBASE64NodeTable
		/// to be put back once the view is built, unless the storage keeps the references (INoNeedRestoreInlineFileStorage).
		/// </summary>
		internal static void cacheNode(Form form, XmlNode node, Func<string, string> cacheFile)
		{
			string value = DOMUtil.getNodeValue(node);
			// Blank values and existing references are skipped, so running this twice over a node
			// caches its file once.
			if (value.Trim().Length <= 0 || value.StartsWith(JetConstant.xdInlineFile))
			{
				return;
			}
			string url;
			// The former url is reused only while the node is unchanged; a changed value is cached
			// again.
			if (form.RestoredBASE64NodeTable != null && form.RestoredBASE64NodeTable.Contains(node)
				&& (form.ChangedBase64NodeList == null || !form.ChangedBase64NodeList.Contains(node)))
			{
				url = (string)form.RestoredBASE64NodeTable[node];
			}
			else
			{
				try
				{
					url = cacheFile(value);
				}
				catch (ObtaLioException)
				{
					// not a decodable file: the value stays as it is
					return;
				}
			}
			// A null url means inline files are not configured, so the BASE64 value stays in the
			// node.
			if (url == null)
			{
				return;
			}
			if (InlineFileStorageUtil.NeedsRestore(form))
			{
				// The original value is recorded before the node is overwritten below.
				if (form.CachedBASE64NodeTable == null)
				{
					form.CachedBASE64NodeTable = new Hashtable();
				}
				HashtableUtil.addSafety(form.CachedBASE64NodeTable, node, value);
			}
			DOMUtil.setNodeValue(node, JetConstant.xdInlineFile + url);
		}

		private static void cacheFileNode(Form form, XmlNode node)
		{
			// Reads the private filePath, which is null unless the decoded file was cached.
			cacheNode(form, node, delegate(string base64) { return new XFileAttachmentDecoder(form, base64, true).filePath; });
		}

		/// <summary>
		/// cache the files of all file attachment nodes as inline files
		/// </summary>
		public static void cacheFiles(Form form)
		{
			XmlElement documentElement = form.XmlDoc.DocumentElement;
			foreach (XmlToEdit xmlToEdit in form.Manifest.XmlToEditList)
			{
				if (xmlToEdit.Component.Equals(JetConstant.CMP_xFileAttachment))
				{
					XmlNodeList nodeList = DOMUtil.selectNodes(documentElement, xmlToEdit.Item, 0, form.XmlNsResolver);
					foreach (XmlNode node in nodeList)
					{
						cacheFileNode(form, node);
					}
				}
			}
		}

		/// <summary>
		/// cache the files of the file attachment nodes in an element inserted by an xmlToEdit
		/// </summary>
		public static void try2CacheFile(Form form, XmlToEdit xmlToEdit, XmlElement insertedElement)
		{
			if (!PathUtil.isInlineFileEnabled(form.Manifest))
			{
				return;
			}
			foreach (XmlToEdit fileXmlToEdit in form.Manifest.XmlToEditList)
			{
				if (!fileXmlToEdit.Component.Equals(JetConstant.CMP_xFileAttachment))
				{
					continue;
				}
				// the item of the file attachment relative to the inserted item
				string relativeItem;
				// For example, inserted item "my:a/my:b" and file item "my:a/my:b/my:f" give
				// "my:f". The added "/" stops "my:a/my:bc" from matching.
				if (fileXmlToEdit.Item.Equals(xmlToEdit.Item))
				{
					relativeItem = ".";
				}
				else if (fileXmlToEdit.Item.StartsWith(xmlToEdit.Item + "/"))
				{
					relativeItem = fileXmlToEdit.Item.Substring(xmlToEdit.Item.Length + 1);
				}
				else
				{
					continue;
				}
				XmlNodeList nodeList = DOMUtil.selectNodes(insertedElement, relativeItem, 0, form.XmlNsResolver);
				foreach (XmlNode node in nodeList)
				{
					cacheFileNode(form, node);
				}
			}
		}
	}
}
