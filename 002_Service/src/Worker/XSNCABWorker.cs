/*
 * Loads a form template package into a manifest and later releases it. parseXSN decodes the CAB
 * through CABDecoder.doFDI and then formats its files. releaseXSN clears references to the CAB
 * contents, the view and schema files, the schema link documents and the web-service input source
 * documents. It may also delete the template folder.
 */
using System;
using System.IO;
using System.Web;
using System.Collections;
using BravoRo.Service.Worker;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
   internal class XSNCABWorker
   {
        public static void parseXSN(HttpContext context, ObtaLioContext jetContext, Manifest manifest)
       {
           CABDecoder.doFDI(context, jetContext, manifest);
           XSNCABFileFormatWorker.formatCABFile(manifest);
       }

        public static void releaseXSN(Manifest manifest)
       {
           XSNConfig xsnConfig = manifest.XSNConfig;
           xsnConfig.Content = null;
           manifest.CabFileList = null;
           manifest.CabFile = null;

           ArrayList viewList = manifest.ViewList;

           if (viewList != null)
           {
               foreach (View view in viewList)
               {
                   view.CabFile = null;
               }
           }

           ArrayList schemaDefList = manifest.SchemaDefList;
           if (schemaDefList != null)
           {
               foreach (SchemaDef schemaDef in schemaDefList)
               {
                   schemaDef.CabFile = null;
               }
           }

           // Unlike the lists, RootSchemaDef and DataObjectList are used without a null check, so
           // both must be set before release.
           manifest.RootSchemaDef.CabFile = null;

           ArrayList schemaLinkList = manifest.SchemaLinkList;

           if (schemaLinkList != null)
           {
               foreach (SchemaLink schemaLink in schemaLinkList)
               {
                   schemaLink.SchemaDoc = null;
               }
           }

           if (ConfigUtil.DeleteTemplateFiles())
           {
               try
               {
                   // The folder is deleted recursively, and any failure is ignored so that the
                   // release carries on.
                   Directory.Delete(manifest.Folder, true);
               }
               catch (Exception)
               {
               }
           }

           foreach (DataObject dataObject in manifest.DataObjectList)
           {
               if (dataObject.WSAdapter != null && dataObject.WSAdapter.Input != null)
               {
                   dataObject.WSAdapter.Input.SourceDoc = null;
               }
           }

       }



   }
}
