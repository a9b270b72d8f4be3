/*
 * Data holder of public fields for a concatenate action; isAttribute starts false and every string
 * starts null.
 */
namespace BravoRo.Service.Entity
{
    public class ImportActionConcatenate
    {
        public bool isAttribute = false;
        public string xhtml = null;
        public string ignoreBlankFields = null;
        public string separator = null;
        public string separatorType = null;
        public string prefix = null;
        public string prefixType = null;
    }
}
