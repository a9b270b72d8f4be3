// Stand-in for Microsoft's MSScriptControl COM Script Control that hands JScript to Jint.
// Procedures lists the global function declarations of the code added so far.
using System.Collections;
using System.Collections.Generic;

namespace MSScriptControl
{
    public interface IScriptProcedure
    {
        string Name { get; }
    }

    public class Procedure : IScriptProcedure
    {
        internal Procedure(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Procedures : IEnumerable
    {
        private readonly List<Procedure> items = new List<Procedure>();

        internal void Add(string name)
        {
            // A later declaration of the same name replaces the earlier one, as in JScript.
            items.RemoveAll(p => p.Name == name);
            items.Add(new Procedure(name));
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}
