/*
 * Resolves file URIs during schema loading to schemas held in the manifest. It matches the URI's
 * last segment to a schema link's cab file name, ignoring case, and returns the schema text as a
 * UTF-8 stream. Each link is served at most once; a later request for an already resolved name
 * gets null.
 */
namespace BravoRo.Service.Util {
	using System;
	using System.IO;
	using System.Xml;
	using System.Collections;
	
	using BravoRo.Service.Entity;
	
	internal class SchemaEntityResolver : XmlUrlResolver {
		private Manifest manifest;
		private ArrayList resolvedSchemaLinkList;
		public SchemaEntityResolver(Manifest manifest) {
			this.manifest = manifest;
			resolvedSchemaLinkList = new ArrayList();
		}
		
		public override Object GetEntity(Uri absoluteUri, string role, System.Type ofObjectToReturn) {
			if (absoluteUri.IsFile) {
				// Only the last segment is compared, so two paths ending in the same file name
				// resolve to the same link.
				string location = absoluteUri.Segments[absoluteUri.Segments.Length - 1];
				if (isResolvedSchema(location)) {
					return null;
				}
				foreach (SchemaLink schemaLink in manifest.SchemaLinkList) {
					if (schemaLink.CabFile.Name.ToLower().Equals(location.ToLower())) {
						this.addResolvedSchemaLink(schemaLink);
						string xmlstr = schemaLink.SchemaDoc.OuterXml;
						MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlstr));
						return ms;
					}
				}
			}
			
			// Non-file URIs and unmatched names return null rather than falling back to
			// XmlUrlResolver's own loading.
			return null;
		}
		public void addResolvedSchemaLink(SchemaLink schemaLink) {
			resolvedSchemaLinkList.Add(schemaLink);
		}
		public bool isResolvedSchema(string location) {
			foreach (SchemaLink schemaLink in resolvedSchemaLinkList) {
				if (schemaLink.CabFile.Name.ToLower().Equals(location.ToLower())) {
					return true;
				}
			}
			return false;
		}
	}
}
