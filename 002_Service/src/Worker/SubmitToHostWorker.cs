/*
 * Static submitDoc takes a form and host adapter; its body is empty.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
namespace BravoRo.Service.Worker {
    class SubmitToHostWorker
    {
        public static void submitDoc(Form form, SubmitToHostAdapter submitToHostAdapter) {
        }
    }
}
