/*
 * Turns request parameters into the form's PI field list and field list. Only keys starting with
 * the DocId prefix are used. Keys that also start with the PI prefix become PI fields with
 * XML-formatted values. The rest are split into index coordinates and a real field name, and their
 * values are formatted for XML unless they hold XHTML for an XHTML-typed element.
 */
using System;
using System.Collections;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;


namespace BravoRo.Service.Worker
{
    //Whe need to parse parameter based on the individual request context
    internal class FormParseRequestParamWorker
    {
        public static void parseRequestParam(Form form)
        {
            ArrayList piFieldList = new ArrayList();
            ArrayList fieldList = new ArrayList();
            // Both lists are filled first and then assigned, replacing whatever lists the form
            // held.
            parseFieldLists(form.Manifest, form.ParamTable, piFieldList, fieldList);
            form.PiFieldList = piFieldList;
            form.FieldList = fieldList;
        }

        public static void parseFieldLists(Manifest manifest,
            Hashtable paramTable, ArrayList piFieldList, ArrayList fieldList)
        {
            // Hashtable key order is unspecified, so list order does not follow request order.
            foreach (string key in paramTable.Keys)
            {
                string value = (string)paramTable[key];

                if (key.StartsWith(JetConstant.DocId))
                {
                    // This test sits inside the DocId test, so a PI key is only seen if the PI
                    // prefix itself starts with the DocId prefix.
                    if (key.StartsWith(JetConstant.PIPREFIX))
                    {
                        // xdoc_param_pi_purchaseOption
                        value = StringUtil.formatXmlField(value);
                        string name = key.Substring(JetConstant.PIPREFIX.Length);
                        Field field = new Field(name, value);
                        piFieldList.Add(field);
                    }
                    else
                    {
                        string name = key.Substring(JetConstant.DocId.Length);
                        Field field = new Field(name, value);
                        // A key whose index part is not all integers aborts the whole parse with
                        // code FPRP04.
                        if(!parseIndicesFieldName(field))
                        {
                            throw new ObtaLioException("invalid xml field","FPRP04");
                        }

                        // For XHTML-typed elements, a full XHTML document is kept as is and marked
                        // rich text. If the document check throws, content that passes the content
                        // check is kept raw. Anything else, including a second throw, is formatted
                        // for XML.
                        if(SchemaTypeWorker.isXhtmlElementByFullName(manifest, field.Name))
                        {
                            try
                            {
                                if(!SchemaUtil.isXhtmlDocument(field.Value))
                                {
                                    field.Value = StringUtil.formatXmlField(field.Value);
                                }
                                else
                                {
                                    field.IsRichText = true;
                                }
                            }
                            catch(Exception)
                            {
                                try
                                {
                                    if(!SchemaUtil.isXhtmlContent(field.Value))
                                    {
                                        field.Value = StringUtil.formatXmlField(field.Value);
                                    }
                                }
                                catch(Exception)
                                {
                                    field.Value = StringUtil.formatXmlField(field.Value);
                                }
                            }
                           
                        }
                        else
                        {
                            field.Value = StringUtil.formatXmlField(field.Value);
                        }
                     
                        fieldList.Add(field);
                    }
                }
            }
        }

        private static bool parseIndicesFieldName ( Field field )
        {
            //collection node xdomain0_5_1_2_22_xdomain0QuestionnaireForm1
            string name = field.Name;
            //5_1_2_22_xdomain0QuestionnaireForm1
            int nameStart = findNameStart ( name );
            //5_1_2_22
            string coords = name.Substring ( 0, nameStart );
            int[] parsedCoords = parseCoords ( coords );
            if (parsedCoords == null )
            {
                return false;
            }
            field.Coords = parsedCoords;
            //xdomain0QuestionnaireForm1
            string realName = name.Substring ( nameStart );
            field.Name = realName;
            return true;
        }

        /// <summary>
        /// Gives one int per token, in order. It returns null as soon as a token fails int.Parse,
        /// for example "5_a" or a value too large for int.
        /// </summary>
        private static int[] parseCoords ( string coords )
        {
            StringTokenizer strToken = new StringTokenizer(coords,"_");
            int[] intCoords = new int[strToken.Count];
            int counter = 0;
            while ( strToken.HasMoreTokens () )
            {
                string token = strToken.NextToken();
                try
                {
                    intCoords[counter] = int.Parse(token);
                    counter++;
                }
                catch (Exception )
                {
                    return null;
                }
            }
            return intCoords;
        }

        /// <summary>
        /// Scans adjacent pairs for '_' followed by a non-digit and returns the index after the
        /// underscore. It returns -1 when there is none, for example "5_1_2".
        /// </summary>
        private static int findNameStart ( string str )
        {
            char preChar='\0';
            char curChar='\0';
            int length = str.Length;
            for ( int i=0; i < length; i++ )
            {
                if ( i < length -1 )
                {
                    preChar = str[i];
                    curChar = str[i+1];
                    if ( preChar == '_' 
                        && !Char.IsDigit(curChar) )
                    {
                        return i+1;
                    }
                }
            }
            return -1;
        }
    }
}
