/*
 * Resolves schema references against the manifest's CAB contents instead of the file system. For a
 * file URI, the last path segment is looked up by name and returned as an in-memory stream. A
 * non-file URI or an unknown name yields null.
 */
namespace BravoRo.Service.Util
{
  using System;
  using System.IO;
  using System.Xml;

  using BravoRo.Service.Entity;

  class SchemaFileResolver : XmlResolver
  {
    private Manifest manifest;

    private System.Net.ICredentials credentials;

    public SchemaFileResolver(Manifest manifest)
    {
      this.manifest = manifest;
    }

    public override System.Net.ICredentials Credentials
    {
      set { this.credentials = value; }
    }

    public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
    {
      if (absoluteUri.IsFile)
      {
        String fileName = absoluteUri.Segments[absoluteUri.Segments.Length - 1];

        CABFile cabFile = CABFileFinder.lookupCABFile(manifest, fileName);

        if (cabFile != null)
        {
          return new MemoryStream(cabFile.ByteOutput);
        }
      }

      return null;
    }
  }
}
