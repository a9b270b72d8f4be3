namespace BravoRo.Service.Util
{
    using BravoRo.Service.Entity;
    using BravoRo.Service.Manager;

    /// <summary>
    /// This Class is a assistant to manifest loading 
    /// </summary>
    public class ManifestUtil
    {
        /// <summary>
        ///  Returns the ado adapter or WS adapter's name
        /// </summary>
        public static string getQueryName(Manifest manifest)
        {
            // The ADO adapter wins when both adapters are set; null is returned when there is no
            // query or neither adapter is set.
            if (manifest.Query != null)
            {
                if (manifest.Query.AdoAdapter != null)
                {
                    return manifest.Query.AdoAdapter.Name;
                }
                else if (manifest.Query.WSAdapter != null)
                {
                    return manifest.Query.WSAdapter.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Load the manifest information from a folder path.
        /// </summary>
        /// <param name="folderPath">the folder contains a expand CDX file</param>
        /// <returns>the manifest model</returns>
        public static Manifest LoadFromFolder(string folderPath)
        {
            XSNConfig config = new XSNConfig();
            config.IsLoadingFromFolder = true;
            config.Folder = folderPath;

            // The loader gets no template source, only a new context and a config marked to read
            // the expanded files from this folder.
            Manifest manifest = ManifestLoader.loadManifest(null, new ObtaLioContext(), config);
            return manifest;
        }
    }
}
