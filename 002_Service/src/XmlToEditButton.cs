namespace BravoRo.Service
{
    namespace Util
    {
        /// <summary>
        /// Define a helper class for treating xml to edit buttons.
        /// </summary>
        internal class XmlToEditButton
        {
            #region properties            
            /// <summary>
            /// All three values start null and are stored exactly as set, with no validation.
            /// </summary>
            private string xmlToEdit;
            /// <summary>
            /// Gets or sets the name of xml to edit.            
            /// </summary>
            /// <value>The name of xml to edit.</value>
            public string XmlToEdit
            {
                get { return xmlToEdit; }
                set { xmlToEdit = value; }
            }
            /// <summary>
            /// Action is free text, and nothing here limits it to particular actions.
            /// </summary>
            private string action;
            /// <summary>
            /// Gets or sets the JetAction of current xml to edit button.
            /// </summary>
            /// <value>The JetAction of current xml to edit button.</value>
            public string Action
            {
                get { return action; }
                set { action = value; }
            }
            private string id;
            /// <summary>
            /// Gets or sets the Id of current xml to edit button.            
            /// </summary>
            /// <value>The Id of current xml to edit button.</value>
            public string Id
            {
                get { return id; }
                set { id = value; }
            }
            #endregion
        }
    }
}
