/*
 * Compiles the manifest's schemas and stores the result on the manifest, trying up to three
 * strategies. On runtime version 2 or later, it first builds an XmlSchemaSet whose resolver reads
 * referenced files from the CAB contents. A schema exception there falls back to an
 * XmlSchemaCollection loaded from extracted temp files. A further schema exception falls back to a
 * collection built schema by schema from in-memory bytes. Older runtimes go straight to that last
 * strategy.
 */
namespace BravoRo.Service.Worker
{
  using System;
  using System.Xml.Schema;
  using System.IO;

  using BravoRo.Service.Entity;
  using BravoRo.Service.Util;

  class SchemaSetWorker
  {
    public static void buildSchemaSet(Manifest manifest)
    {
      if (Environment.Version.Major >= 2)
      {
        try
        {
          buildSet(manifest);
        }
        catch (XmlSchemaException)
        {
          try
          {
            buildCollection2(manifest);
          }
          catch (XmlSchemaException)
          {
            buildCollection1(manifest);
          }
        }
      }
      else
      {
        buildCollection1(manifest);
      }
    }

    private static void buildSet(Manifest manifest)
    {
      try 
      {
        XmlSchemaSet schemaSet = new XmlSchemaSet();

        SchemaFileResolver resolver = new SchemaFileResolver(manifest);
        schemaSet.XmlResolver = resolver;

        SchemaDef rootSchemaDef = manifest.RootSchemaDef;
        // The root schema is added first, then every other schema definition, and Compile checks
        // them together.
        schemaSet.Add(rootSchemaDef.Uri, rootSchemaDef.Location);

        foreach (SchemaDef schemaDef in manifest.SchemaDefList)
        {
          schemaSet.Add(schemaDef.Uri, schemaDef.Location);
        }

        schemaSet.Compile();

        manifest.SchemaSet = schemaSet;
      }
      catch (Exception exc)
      {
        // An inner XmlSchemaException is thrown on its own so the caller's catch sees it and falls
        // back; any other exception is rethrown as is and falls back only if it is itself an
        // XmlSchemaException.
        if (exc.InnerException != null && exc.InnerException is XmlSchemaException)
        {
          throw exc.InnerException;
        }

        throw exc;
      }
    }

    private static void buildCollection2(Manifest manifest)
    {
      XmlSchemaCollection collection = new XmlSchemaCollection();

      // A null namespace lets the collection take the target namespace from each schema file.
      collection.Add(null, manifest.RootSchemaDef.CabFile.TempFile);
      foreach (SchemaDef schemaDef in manifest.SchemaDefList)
      {
        collection.Add(null, schemaDef.CabFile.TempFile);
      }

      manifest.SchemaCollection = collection;
    }

    private static void buildCollection1(Manifest manifest)
    {
      SchemaEntityResolver resolver = new SchemaEntityResolver(manifest);

      XmlSchemaCollection collection = new XmlSchemaCollection();

      SchemaDef rootSchemaDef = manifest.RootSchemaDef;
      StreamReader reader = new StreamReader(new MemoryStream(rootSchemaDef.CabFile.ByteOutput));
      XmlSchema rootSchema = XmlSchema.Read(reader, null);
      rootSchema.Compile(null, resolver);
      collection.Add(rootSchema);

      // Recording each added schema's link lets the loop skip entries whose location the resolver
      // already reports as resolved.
      resolver.addResolvedSchemaLink(rootSchemaDef.SchemaLink);

      foreach (SchemaDef schemaDef in manifest.SchemaDefList)
      {
        if (resolver.isResolvedSchema(schemaDef.Location))
        {
          continue;
        }

        // The schema bytes are taken with imports the collection already holds removed, before
        // reading and compiling.
        byte[] buffer = SchemaUnlinkWorker.removeResolvedImport(schemaDef, collection);

        reader = new StreamReader(new MemoryStream(buffer));
        XmlSchema schema = XmlSchema.Read(reader, null);
        schema.Compile(null, resolver);
        collection.Add(schema);

        resolver.addResolvedSchemaLink(schemaDef.SchemaLink);
      }
      manifest.SchemaCollection = collection;
    }
  }
}
