using System;

using BravoRo.Service.Entity;
using BravoRo.Service.Manager;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Looks up the manifest of the registered XSN the request names.
    /// </summary>
    internal class FormLoadManifestWorker
    {
        public static void loadManifest(Form form)
        {
            // the build commands set both from the parameters; a post-back
            // carries them in the hidden inputs of the form div
            if (form.XsnURI == null)
            {
                // Values set earlier are kept; only a missing one is taken from the request
                // parameters.
                form.XsnURI = FormUtil.getParameter(
                    form.ParamTable, JetConstant.XDOC_PARAM_XSN_URI);
            }
            if (form.Action == null)
            {
                form.Action = (string)form.ParamTable[JetConstant.XDOC_PARAM_ACTION];
            }

            // Must follow the lookups above, as the manifest is found by XsnURI.
            form.Manifest = XSNCache.getManifest(form.XsnURI);
        }
    }
}
