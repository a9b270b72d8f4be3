// Stand-in for Microsoft's MSScriptControl COM Script Control that hands JScript to Jint.
// It holds only what this project uses. VBScript (or any other language) is not supported.
using System;
using System.Collections;
using System.Collections.Generic;
using Acornima.Ast;
using Jint;
using Jint.Runtime.Interop;

namespace MSScriptControl
{
    public interface ScriptControl
    {
        Procedures Procedures { get; }
        object Run(string ProcedureName, ref object[] Parameters);
    }

    public class ScriptControlClass : ScriptControl
    {
        private readonly Procedures procedures = new Procedures();
        private Engine engine;
        private string language;

        public bool AllowUI { get; set; }          // no-op: Jint has no UI
        public bool UseSafeSubset { get; set; }    // no-op: scripts reach only the objects added with AddObject
        public int Timeout { get; set; } = -1;     // ms; -1 = no limit. Read when the engine is created (first AddObject/AddCode).

        public string Language
        {
            get { return language; }
            set { CheckLanguage(value); language = value; }
        }

        public Procedures Procedures { get { return procedures; } }

        public void AddObject(string Name, object Object, bool AddMembers)
        {
            Engine.SetValue(Name, Object);
        }

        public void AddCode(string Code)
        {
            CheckLanguage(language);
            var script = Engine.PrepareScript(Code);
            foreach (var statement in script.Program.Body)
            {
                var function = statement as FunctionDeclaration;
                if (function != null && function.Id != null) procedures.Add(function.Id.Name);
            }
            Engine.Execute(script);
        }

        public object Run(string ProcedureName, ref object[] Parameters)
        {
            return Engine.Invoke(ProcedureName, Parameters ?? new object[0]).ToObject();
        }

        private Engine Engine
        {
            get
            {
                if (engine == null)
                {
                    engine = new Engine(options =>
                    {
                        // COM/IDispatch looks members up case-insensitively.
                        options.SetTypeResolver(new TypeResolver { MemberNameComparer = StringComparer.OrdinalIgnoreCase });
                        if (Timeout > 0) options.TimeoutInterval(TimeSpan.FromMilliseconds(Timeout));
                    });
                    engine.SetValue("Enumerator", TypeReference.CreateTypeReference(engine, typeof(Enumerator)));
                }
                return engine;
            }
        }

        private static void CheckLanguage(string value)
        {
            if (!string.Equals(value, "jscript", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(value, "javascript", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Script language '" + value + "' is not supported by this stand-in for "
                    + "MSScriptControl, which hands only JScript to Jint: VBScript is not supported.");
        }
    }

    // JScript's built-in Enumerator (new Enumerator(collection); atEnd, item, moveNext, moveFirst), which InfoPath
    // form code uses to walk node lists. The collection is read once, as a JScript Enumerator does.
    public class Enumerator
    {
        private readonly List<object> items = new List<object>();
        private int index;

        public Enumerator(object collection)
        {
            if (collection is IEnumerable)
                foreach (object item in (IEnumerable)collection) items.Add(item);
        }

        public bool atEnd() { return index >= items.Count; }
        public object item() { return atEnd() ? null : items[index]; }
        public void moveNext() { index++; }
        public void moveFirst() { index = 0; }
    }
}
