// Stand-in for Microsoft's Microsoft.Office.Interop.InfoPath.SemiTrust interop assembly (InfoPath's object model).
// It holds only the types and members this project uses.
using System;

namespace Microsoft.Office.Interop.InfoPath.SemiTrust
{
    // Marks a managed-code form method as the handler of an InfoPath event,
    // e.g. [InfoPathEventHandler(MatchPath = "/my:field", EventType = InfoPathEventType.OnAfterChange)].
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InfoPathEventHandlerAttribute : Attribute
    {
        public string MatchPath { get; set; }

        public InfoPathEventType EventType { get; set; }
    }
}
