/*
 * Holds one root Assembly, four Type references and a list of referenced assemblies side by side.
 * It only stores what callers assign: nothing here loads the assembly, looks the types up in it or
 * checks that they belong to it.
 */
using System;
using System.Collections;
using System.Web;
using System.Reflection;

using BravoRo.Service.Util;


namespace BravoRo.Service.Entity
{
    public class ManagedAssembly
    {
        private Assembly rootAssembly;

        private Type modelType;
        private Type mainType;

        private Type proxyType;
        private Type hookType;

        /// <summary>
        /// Untyped ArrayList; its entry type is not enforced, and it stays null until assigned.
        /// </summary>
        private System.Collections.ArrayList refAssemblyList;

        public Assembly RootAssembly
        {
            get { return rootAssembly; }
            set { rootAssembly = value; }
        }
        public Type ModelType
        {
            get { return modelType; }
            set { modelType = value; }
        }
        public Type MainType
        {
            get { return mainType; }
            set { mainType = value; }
        }

        public Type ProxyType
        {
            get { return proxyType; }
            set { proxyType = value; }
        }
        public  Type HookType
        {
            get { return hookType; }
            set { hookType = value; }
        }

        public ArrayList RefAssemblyList
        {
            get { return refAssemblyList; }
            set { refAssemblyList = value; }
        }
    }
}
