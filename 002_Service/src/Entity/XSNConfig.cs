/*
 * Stores content bytes, folder and web-context strings and a load-from-folder flag; nothing here
 * ties the flag to which value is filled.
 */
using System;
using System.Security;
using System.Web;
using System.Resources;
using BravoRo.Service.Util;


namespace BravoRo.Service.Entity {
    public class XSNConfig {
        private byte[] content;
        private String webContext;
        private String folder;
        private bool isLoadingFromFolder;

        public String WebContext {
            get { return webContext; }
            set { webContext = value; }
        }

        /// <summary>
        /// The getter returns the stored array itself, so changes a caller makes to it alter this
        /// object's content.
        /// </summary>
        public byte[] Content {
            get { return content; }
            set { content = value; }
        }
        
        public String Folder {
            get { return folder; }
            set { folder = value; }
        }

        public bool IsLoadingFromFolder {
            get { return isLoadingFromFolder; }
            set { isLoadingFromFolder = value; }
        }
    }
}
