/*
 * Pairs two strings, Object and Match, each passing straight through to a private field that
 * starts as null; nothing is checked or transformed on get or set.
 */
using System;
using System.Xml.Serialization;
namespace BravoRo.Service.Entity
{
    public class HandlerObject
    {
        private string objectName = null;
        private string match = null;

        public string Object
        {
            get
            {
                return objectName;
            }
            set
            {
                objectName = value;
            }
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
    }
}
