/*
 * Internal holder for one image's content id, type string and raw bytes; Content returns the same
 * array it was given, not a copy, so changes made through either reference are shared.
 */
namespace BravoRo.Service.Util
{
    internal class ContentImage
    {
        private string contentId;
        private string type;
        private byte[] content;

        public string ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public byte[] Content
        {
            get { return content; }
            set { content = value; }
        }

    }

}
