/*
 * Exception carrying an error code and an optional description. The base message is the code in
 * square brackets followed by the description, so code E12 with description "bad input" gives
 * "[E12]bad input".
 */
namespace BravoRo.Service {
	using System;
	using BravoRo.Service.Util;

    public class ObtaLioException : Exception {
        private String errorCode = "";
        private String description = "";

        public String ErrorCode {
            get {
                return errorCode;
            }
        }

        public String Description {
            get {
                return description;
            }
        }
       
        /// <summary>
        /// Description stays the empty string here, and the message is only the bracketed code; a
        /// null code gives "[]".
        /// </summary>
        public ObtaLioException(String errorCode) : base("["+errorCode+"]") {
            this.errorCode = errorCode;
        }

        public ObtaLioException(string desc, String errorCode) : base("[" + errorCode + "]"+desc) {
            this.errorCode = errorCode;
            this.description = desc;
        }

        public ObtaLioException(string desc, String errorCode, Exception exception)
            : base("[" + errorCode + "]" + desc, exception) {
            this.errorCode = errorCode;
            this.description = desc;
        }
    }
}
