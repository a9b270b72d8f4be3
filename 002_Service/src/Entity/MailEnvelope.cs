/*
 * Carries mail envelope fields: To, CC and BCC recipient strings, a Subject and a Visible flag.
 * Each property stores and returns its value as given, with no parsing, trimming or validation, so
 * recipient lists keep whatever separator the caller used. The strings start null and Visible
 * starts false.
 */
using System.Xml.Serialization;
namespace BravoRo.Service.Entity
{
    public class MailEnvelope
    {
        private string to;
        private string cc;
        private string bcc;
        private string subject;
        private bool visible;

        public string To
        {
            get
            {
                return to;
            }
            set
            {
                this.to=value;
            }
        }

        public string CC
        {
            get
            {
                return cc;
            }
            set
            {
                this.cc=value;
            }
        }

        public string BCC
        {
            get
            {
                return bcc;
            }
            set
            {
                this.bcc=value;
            }
        }

        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                this.subject=value;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                this.visible=value;
            }
        }

    }

}
