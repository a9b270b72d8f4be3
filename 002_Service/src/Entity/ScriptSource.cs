/*
 * Pairs a script language string with an untyped ArrayList of scripts, both null until set;
 * ScriptCodeOnMergeRequestWorker passes the manifest's instance to
 * ScriptControlContext.buildContext.
 */
using System.Xml.Serialization;
namespace BravoRo.Service.Entity
{
    public class ScriptSource
    {
        private string language;
        private System.Collections.ArrayList scriptList;
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                this.language=value;
            }
        }

        public System.Collections.ArrayList ScriptList
        {
            get
            {
                return scriptList;
            }
            set
            {
                this.scriptList=value;
            }
        }
      
    }

}
