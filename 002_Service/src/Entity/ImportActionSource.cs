/*
 * Public string fields, all null until assigned; the class has no behaviour of its own.
 */
namespace BravoRo.Service.Entity
{
    public class ImportActionSource
    {
        public string root = null;
        public string fullXPath = null;
        public string relativeXPath = null;
        public string parentRelativeXPath = null;
        public string qName = null;
    }
}
