/*
 * Plain holder for an input's source name, its raw bytes, a list of part fragments and a parsed
 * XML document; no member sets or checks any other, so callers keep them consistent.
 */
using System;
using System.Collections;
using System.Xml;

namespace BravoRo.Service.Entity {
	public class DataInput {

		private String source;
		private byte[] sourceContent;
		private ArrayList partFragmentList;
		private XmlDocument sourceDoc;

		public DataInput() {

		}

		public String Source {
			get { return source; }
			set { source = value; }
		}

		public byte[] SourceContent {
			get { return sourceContent; }
			set { sourceContent = value; }
		}

		public ArrayList PartFragmentList {
			get { return partFragmentList; }
			set { partFragmentList = value; }
		}
		
		public XmlDocument SourceDoc {
			get { return sourceDoc; }
			set { sourceDoc = value; }
		}

	}
}
