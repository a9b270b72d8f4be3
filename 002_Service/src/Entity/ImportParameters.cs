/*
 * Plain settings for an import: an enabled flag, a flag for using a script handler, and an
 * ImportSource. The setters only store values, so the flags start false and ImportSource stays
 * null until assigned.
 */
using System.Xml.Serialization;
namespace BravoRo.Service.Entity
{
    public class ImportParameters
    {
        private bool enabled;
        private bool useScriptHandler;
        private ImportSource _importSource;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled=value;
            }
        }

        public bool UseScriptHandler
        {
            get
            {
                return useScriptHandler;
            }
            set
            {
                useScriptHandler=value;
            }
        }

        public ImportSource ImportSource
        {
            get
            {
                return _importSource;
            }
            set
            {
                _importSource=value;
            }
        }
    }

}
