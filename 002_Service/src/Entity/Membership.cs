/*
 * Describes one membership rule as mutable properties: an integer kind, a list of names, a select
 * expression, a data object name and a MemberOf value. The three static fields give the kind
 * codes. Nothing here links the properties or checks them against each other.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Entity
{
    public class Membership
    {
        private int type;
        private ArrayList nameList;
        private string select;
        private string dataObject;
        private string memberOf;
        /// <summary>
        /// Kind codes for Type are 1, 2 and 3. The Type setter accepts any int, so nothing here
        /// makes it hold one of them.
        /// </summary>
        public static int UserName = 1;
        public static int Group = 2;
        public static int GetUserNameFromData = 3;


        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public ArrayList NameList
        {
            get
            {
                return nameList;
            }
            set
            {
                nameList = value;
            }
        }

        public string Select
        {
            get
            {
                return select;
            }
            set
            {
                select = value;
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


        public string MemberOf
        {
            get
            {
                return memberOf;
            }
            set
            {
                memberOf = value;
            }
        }

    }
}
