/*
 * Wraps one match string. Execute appends it to the form configuration's ValidViewButtonList,
 * creating the list first when it is null, so repeated calls add duplicates.
 */
using System;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.EscapeRule {
	internal class ViewValidation {
        private String _match;

        public static ViewValidation parse(String match) {
                ViewValidation s = new ViewValidation();
                s._match = match;
                return s;
        
        }

        public void Execute(FormConfiguration formConfig) {
            if (formConfig.ValidViewButtonList == null) {
                formConfig.ValidViewButtonList = new ArrayList();
            }
            formConfig.ValidViewButtonList.Add(_match);
        }
	}
}
