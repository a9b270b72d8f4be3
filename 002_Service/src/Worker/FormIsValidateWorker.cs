/*
 * A form counts as valid only when schema validation did not return DATAVALI_FALSE, no
 * error-condition modal message is set, and the field error list is empty.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class FormIsValidateWorker
    {
        public static bool isValidate(Form form)
        {
            if (form.SchemaValiResult == JetConstant.DATAVALI_FALSE)
            {
                return false;
            }
            if (form.ErrCondValiModalMessage != null && form.ErrCondValiModalMessage.Length > 0)
            {
                return false;
            }
            if (form.FieldErrorList.Count > 0)
            {
                return false;
            }

            return true;
        }
    }
}
