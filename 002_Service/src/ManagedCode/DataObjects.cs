/*
 * Exposes a form's manifest data objects through the InfoPath SemiTrust DataObjects interface. The
 * constructor wraps each manifest entry in a ManagedCode.DataObject once, in manifest order.
 * Count, the enumerator and the indexer all read that one list, and the ten MyDataObjectN
 * properties are name lookups through the indexer.
 */
using System;
using System.Collections;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode {
    public class DataObjects : DataObjectsCollection, Microsoft.Office.Interop.InfoPath.SemiTrust.DataObjects {
        private Entity.Form form;
        /// <summary>
        /// Filled only by the constructor; its order is the positional order used by the int
        /// indexer.
        /// </summary>
        private ArrayList dataObjectList = new ArrayList();

        /// <summary>
        /// Builds the list once, so entries added to the manifest later do not appear. A null frm,
        /// or a null manifest list, throws NullReferenceException here.
        /// </summary>
        public DataObjects(Entity.Form frm){
            this.form = frm;
            DataObject dataObj;
            foreach(BravoRo.Service.Entity.DataObject obj in frm.Manifest.DataObjectList){
                dataObj = new DataObject(form,obj);
                dataObjectList.Add(dataObj);
            }
        }

        public IEnumerator GetEnumerator() {
            return this.dataObjectList.GetEnumerator();
        }

        public int Count{
            get{
                return dataObjectList.Count;
            }
        }

        /// <summary>
        /// Returns null when no wrapped object carries this name; the same holds for each of the
        /// other MyDataObjectN properties.
        /// </summary>
        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject1{
            get{
                return this["MyDataObject1"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject2{
            get{
                return this["MyDataObject2"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject3{
            get{
                return this["MyDataObject3"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject4{
            get{
                return this["MyDataObject4"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject5{
            get{
                return this["MyDataObject5"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject6{
            get{
                return this["MyDataObject6"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject7{
            get{
                return this["MyDataObject7"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject8{
            get{
                return this["MyDataObject8"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject9{
            get{
                return this["MyDataObject9"];
            }
        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject MyDataObject10{
            get{
                return this["MyDataObject10"];
            }
        }

        /// <summary>
        /// An int index selects by position and throws ArgumentOutOfRangeException outside 0 to
        /// Count-1. Any other value, including a boxed long, is matched against each object's Name
        /// with Equals. The first match in manifest order wins, and no match yields null.
        /// </summary>
        public Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject this[object varIndex] {
            get {
                if(varIndex is int){
                    return (Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject)dataObjectList[(int)varIndex];
                } else{
                    foreach(BravoRo.Service.ManagedCode.DataObject dataObj in dataObjectList){
                        if(dataObj.Name.Equals(varIndex)){
                            return dataObj;
                        }
                    }
                }
                return null;
            }
        }

    }
}
