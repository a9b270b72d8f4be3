/*
 * Links a schema namespace URI to its file location and, optionally, to CAB file and schema link
 * objects. In parseUseDataSet, Uri is compared exactly with a resolved namespace. Location is
 * compared with a cab file name that is lower-cased first, so Location must be stored in lower
 * case to match.
 */
using System;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
    public class SchemaDef
    {
        private string uri;
        private string location;
        private CABFile cabFile;
        private SchemaLink schemaLink;


        public CABFile CabFile
        {
            get
            {
                return cabFile;
            }
            set
            {
                cabFile = value;
            }
        }

        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        public SchemaLink SchemaLink
        {
            get
            {
                return schemaLink;
            }
            set
            {
                schemaLink = value;
            }
        }
    }
}
