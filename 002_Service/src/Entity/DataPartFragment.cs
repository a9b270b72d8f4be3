/*
 * A plain set of string settings for one part of a data adapter's input. The submit parser reads
 * the first such fragment of a web-service input and treats ReplaceWith as a slash-separated path
 * whose last step names the node.
 */
namespace BravoRo.Service.Entity
{
    public class DataPartFragment
    {
        private string match;
        /// <summary>
        /// parseUseDataSet takes the text after the last '/' as the node name, so
        /// "/my:root/my:Order" gives "my:Order".
        /// </summary>
        private string replaceWith;
        private string sendAsString;
        private string filter;
        private string dataObject;


        public DataPartFragment()
        {
        }

        public string Match
        {
            get
            {
                return match;
            }
            set
            {
                match = value;
            }
        }

        public string ReplaceWith
        {
            get
            {
                return replaceWith;
            }
            set
            {
                replaceWith = value;
            }
        }

        public string SendAsString
        {
            get
            {
                return sendAsString;
            }
            set
            {
                sendAsString = value;
            }
        }

        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
            }
        }

        public string DataObject
        {
            get
            {
                return dataObject;
            }
            set
            {
                dataObject = value;
            }
        }
      
    }
}
