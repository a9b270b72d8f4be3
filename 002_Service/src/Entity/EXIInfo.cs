/*
 * Holds settings as plain auto-properties with no validation or logic. Every value is text except
 * MaxResults, which is an int. Unset strings read as null and MaxResults reads as 0.
 */
using System.Xml.Serialization;

namespace BravoRo.Service.Entity
{
    public class EXIInfo
    {
        public string EntityNamespace
        {
            get;
            set;
        }

        public string EntityName
        {
            get;
            set;
        }

        public string EntityFinderName
        {
            get;
            set;
        }

        public string DisplayFieldName
        {
            get;
            set;
        }

        public string SystemInstanceName
        {
            get;
            set;
        }

        public string EntityBDCServerURL
        {
            get;
            set;
        }

        public string PickerDialogTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a string, like MultiItem, so any text is kept exactly as given and is not
        /// parsed as a flag.
        /// </summary>
        public string RefreshOnOpen 
        {
            get;
            set;
        }

        public string MultiItem 
        {
            get;
            set;
        }

        /// <summary>
        /// Independent of MaxResultsValue: setting one never changes the other.
        /// </summary>
        public int MaxResults 
        {
            get;
            set;
        }

        public string MaxResultsValue 
        {
            get;
            set;
        }
    }
}
