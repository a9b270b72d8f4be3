/*
 * Runs schema validation on the form and adds any schema errors to its field error list.
 */
using System.Web;
using System.Web.Services.Protocols;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class FormRunSchemaValidationWorker
    {
        public static void runSchemaValidation(Form form)
        {
            SchemaValidation validate = new SchemaValidation(form);
            validate.Validate();

            // AddRange appends, so errors already in FieldErrorList are kept.
            form.FieldErrorList.AddRange(validate.GetSchemaErrorList());
        }
    }
}
