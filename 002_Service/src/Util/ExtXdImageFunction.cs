using System;
using System.IO;
using System.Xml.XPath;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// extension functions task:xdImage, for inline pictures and file attachments; a node holds BASE64
	/// or, once cached, an inline file reference (xdInlineFile + url)
	/// </summary>
	public class ExtXdImageFunction
	{
		private Form form;

		public ExtXdImageFunction(Form frm)
		{
			form = frm;
		}

		/// <summary>
		/// "1" when the node holds a file, else "0"
		/// </summary>
		public string existFile(object param)
		{
			string value = getValue(param);
			// A whitespace-only value counts as no file, while an inline file reference counts as
			// a file.
			return value.Trim().Length > 0 ? "1" : "0";
		}

		/// <summary>
		/// url of the cached file, "" when the file is not cached as an inline file
		/// </summary>
		public string getImageUrl(object param)
		{
			string value = getValue(param);
			if (value.StartsWith(JetConstant.xdInlineFile))
			{
				return value.Substring(JetConstant.xdInlineFile.Length);
			}
			return "";
		}

		public string getFileName(object param)
		{
			string value = getValue(param);
			if (value.StartsWith(JetConstant.xdInlineFile))
			{
				// The url after the prefix is made absolute before the storage lookup or the
				// fallback to its file name.
				string url = PathUtil.getAbsolutePath(value.Substring(JetConstant.xdInlineFile.Length));
				if (form.JetContext.InlineFileStorage != null)
				{
					return form.JetContext.InlineFileStorage.GetName(url);
				}
				return Path.GetFileName(url);
			}
			XFileAttachmentDecoder decoder = decode(value);
			return decoder == null ? "" : decoder.FileName;
		}

		/// <summary>
		/// the file size, as " (1234b)"
		/// </summary>
		public string getFileSize(object param)
		{
			string value = getValue(param);
			string size = null;
			if (value.StartsWith(JetConstant.xdInlineFile))
			{
				string url = PathUtil.getAbsolutePath(value.Substring(JetConstant.xdInlineFile.Length));
				if (form.JetContext.InlineFileStorage != null)
				{
					size = form.JetContext.InlineFileStorage.GetSize(url);
				}
				else
				{
					// Without an inline file storage, the size is read from the mapped file on the
					// web server, and a missing file gives "".
					FileInfo fileInfo = new FileInfo(form.HttpContext.Request.MapPath(url));
					if (fileInfo.Exists)
					{
						// For example, a 1234-byte file gives "1234b", which the return wraps as "
						// (1234b)".
						size = fileInfo.Length + "b";
					}
				}
			}
			else
			{
				XFileAttachmentDecoder decoder = decode(value);
				if (decoder != null)
				{
					size = decoder.FileSize + "b";
				}
			}
			return size == null ? "" : " (" + size + ")";
		}

		/// <summary>
		/// decodes a BASE64 file attachment; null when the node is empty or does not hold one
		/// </summary>
		private XFileAttachmentDecoder decode(string value)
		{
			if (value.Trim().Length <= 0)
			{
				return null;
			}
			try
			{
				// A value that fails to decode as an attachment gives null, so the name and the
				// size both become "".
				return new XFileAttachmentDecoder(form, value, false);
			}
			catch (ObtaLioException)
			{
				return null;
			}
		}

		/// <summary>
		/// the value of the first node of a node-set, "" for an empty node-set
		/// </summary>
		private static string getValue(object param)
		{
			if (param is XPathNodeIterator)
			{
				XPathNodeIterator nodeIter = (XPathNodeIterator)param;
				if (nodeIter.MoveNext())
				{
					// Only the first node of the node-set is used, and the rest are ignored.
					return nodeIter.Current.Value;
				}
				return "";
			}
			// A string or number argument is used as its text.
			return param == null ? "" : param.ToString();
		}
	}
}
