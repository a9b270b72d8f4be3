/*
 * Groups the role settings: a default role name, an initiator value, and two untyped ArrayLists
 * for roles and memberships. All four are simple get/set pairs. The lists are stored by reference,
 * so whoever builds them and whoever reads them share the same list object.
 */
using System.Collections;

namespace BravoRo.Service.Entity
{
    public class Roles
    {
        private string defaultRole;
        private string initiator;
        private ArrayList roleList;
        private ArrayList membershipList;

        public string DefaultRole
        {
            get
            {
                return defaultRole;
            }
            set
            {
                defaultRole = value;
            }
        }

        public string Initiator
        {
            get
            {
                return initiator;
            }
            set
            {
                initiator = value;
            }
        }

        public ArrayList RoleList
        {
            get
            {
                return roleList;
            }
            set
            {
                roleList = value;
            }
        }

        public ArrayList MembershipList
        {
            get
            {
                return membershipList;
            }
            set
            {
                membershipList = value;
            }
        }
    }
}
