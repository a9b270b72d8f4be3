/*
 * Decides from the type of the form's inline file storage whether stored inline files must be read
 * back and whether a node value must be cached. A storage implementing
 * INoNeedRestoreInlineFileStorage skips restoring, and skips caching values that already carry the
 * inline-file prefix.
 */
using System;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    internal class InlineFileStorageUtil
    {

        /// <summary>
        /// A null storage is not of that type, so it also needs restoring.
        /// </summary>
        public static bool NeedsRestore(Form form)
        {
            if (form.JetContext.InlineFileStorage is INoNeedRestoreInlineFileStorage)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static bool NeedsCache(Form form, string nodeValue)
        {
            if (form.JetContext.InlineFileStorage is INoNeedRestoreInlineFileStorage)
            {
                if (nodeValue.StartsWith(JetConstant.xdInlineFile))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

    }
}
