/*
 * Helpers that load SharePoint files by absolute URL as bytes, text or a stream, plus a plain
 * holder for an XML document's text, URLs and registered flag. loadFileXML reads the text from
 * loadFileStream, which copies the file's bytes from loadSPFile into memory before the web is
 * disposed.
 */
using System;
using System.IO;
using Microsoft.SharePoint;

namespace BravoRo.EditPart
{
	public class SPUtil
	{
		public static byte[] loadSPFileContent( SPFile spFile )
		{
			Stream fileStream = new MemoryStream( spFile.OpenBinary() );
			byte[] buffer = new byte[ spFile.Length ];
			// The buffer is exactly the file's length, so one Read fills it from the in-memory
			// copy.
			fileStream.Read( buffer, 0, (int)spFile.Length );
			return buffer;
		}
		
		public static String loadFileXML( String fileUrl )
		{
			Stream fileStream = loadFileStream( fileUrl );
			if( fileStream == null )
			{
				return null;
			}
			
			// Reads the whole stream as text in one pass.
			StreamReader reader = new StreamReader( fileStream );
			String xml = reader.ReadToEnd();
			return xml;
		}
		
		public static Stream loadFileStream( String fileUrl )
		{
			SPFile spFile = loadSPFile( fileUrl );
			SPWeb web = spFile.ParentFolder.ParentWeb;
			Stream fileStream = new MemoryStream( spFile.OpenBinary() );
			web.Dispose();
			web.Site.Dispose();
			return fileStream;
		}
		
		public static SPFile loadSPFile( String fileUrl )
		{
			SPSite site = new SPSite( fileUrl );
			SPWeb web = site.OpenWeb();
			// Skipping the web URL's length plus one drops the web URL and its slash, so a URL
			// ending in /Docs/a.xml under that web leaves Docs/a.xml.
			SPFile spFile = web.GetFile( fileUrl.Substring( web.Url.Length + 1 ) );
			return spFile;
		}

		public static SPFolder loadSPFolder( String folderUrl )
		{
			SPSite site = new SPSite( folderUrl );
			SPWeb web = site.OpenWeb();
			// Same web-relative trimming as loadSPFile, applied to a folder URL.
			SPFolder spFolder = web.GetFolder( folderUrl.Substring( web.Url.Length + 1 ) );
			return spFolder;
		}
		
		public static String formatServerRelativeUrl( String serverRelativeUrl )
		{
			// Only one leading slash is removed: "/a/b" becomes "a/b", while "a/b" is returned
			// unchanged.
			if( serverRelativeUrl.StartsWith( "/" ) )
			{
				return serverRelativeUrl.Substring( 1 );
			}
			
			return serverRelativeUrl;
		}
	}
	
	public class XMLFile
	{
		private bool innerRegistered = false;
		private String innerXML = null;
		private String innerTemplateUrl = null;
		private String innerFileUrl = null;
		
		public XMLFile ()
		{
		}
		
		public bool registered
		{
			get
			{
				return innerRegistered;
			}
			
			set
			{
				innerRegistered = value;
			}
		}
		
		public String xml
		{
			get
			{
				return innerXML;
			}
			
			set
			{
				innerXML = value;
			}
		}
		
		public String templateUrl
		{
			get
			{
				return innerTemplateUrl;
			}
			
			set
			{
				innerTemplateUrl = value;
			}
		}
		
		public String fileUrl
		{
			get
			{
				return innerFileUrl;
			}
			
			set
			{
				innerFileUrl = value;
			}
		}
	}
}
