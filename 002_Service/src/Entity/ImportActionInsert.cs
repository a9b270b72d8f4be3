/*
 * Public string fields for an insert action, all null until assigned, with no checks.
 */
namespace BravoRo.Service.Entity
{
    public class ImportActionInsert
    {
        public string order = null;
        public string removeBlanks = null;
        public string match = null;
        public string matchType = null;
        public string prefix = null;
        public string prefixType = null;
    }
}
