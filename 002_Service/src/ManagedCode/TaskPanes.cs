/*
 * Exposes a form's task panes as the InfoPath semi-trust TaskPanes collection. The constructor
 * wraps each manifest TaskPane entry in a TaskPaneObject, in manifest order, and enumeration and
 * Count read only that list, so later manifest changes are not seen.
 */
using System;
using System.Collections;

namespace BravoRo.Service.ManagedCode {
    public class TaskPanes : Microsoft.Office.Interop.InfoPath.SemiTrust.TaskPanesCollection, Microsoft.Office.Interop.InfoPath.SemiTrust.TaskPanes {
        private BravoRo.Service.Entity.Form form;
        private ArrayList taskPaneList;

        public TaskPanes(BravoRo.Service.Entity.Form frm) {
            form = frm;
            taskPaneList = new ArrayList();
            if (form.Manifest.TaskPaneList != null) {
                foreach (BravoRo.Service.Entity.TaskPane jetTaskPane in form.Manifest.TaskPaneList) {
                    TaskPaneObject taskPane = new TaskPaneObject(form, jetTaskPane);
                    taskPaneList.Add(taskPane);
                }
            }
        }

#region TaskPanesCollection.IEnumerable Members

        public IEnumerator GetEnumerator() {
            return taskPaneList.GetEnumerator();
        }
        
        public Microsoft.Office.Interop.InfoPath.SemiTrust.TaskPane this[object varIndex] {
            get {
                // Only a boxed Int32 is used, as a zero-based position; a name or another numeric
                // type returns null, and an out-of-range Int32 throws from ArrayList.
                if (varIndex is Int32) {
                    return (Microsoft.Office.Interop.InfoPath.SemiTrust.TaskPaneObject)taskPaneList[(Int32)varIndex];
                } else {
                    return null;
                }
            }
        }
        
        public int Count {
            get { return taskPaneList.Count; }
        }

#endregion
    }
}
