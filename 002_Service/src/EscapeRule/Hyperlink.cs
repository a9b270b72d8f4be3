/*
 * Reads hyperlink settings from a message and applies them to anchor elements: parse keeps CtrlId
 * and Target from a braced, semicolon-separated list, and Execute copies the Target of the first
 * manifest entry without a CtrlId onto the element.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.EscapeRule {
	class Hyperlink {
		private String _ctrlId; //null means for all controls
		private String _target;

		/// <summary>
		/// The text between the first { and the last } is split on semicolons, then each non-empty
		/// piece on colons; for example {CtrlId: c1; Target: _blank} gives CtrlId c1 and Target
		/// _blank, only the text between the first and second colon becomes the value, and unknown
		/// names are ignored.
		/// </summary>
		public static Hyperlink parse(String message) {
			int start = message.IndexOf("{");
			int end = message.LastIndexOf("}");
			String linkString = message.Substring(start + 1, end - start - 1);
			Hyperlink link = new Hyperlink();
			String[] splits = linkString.Split(new char[] { ';' });
			foreach (String split in splits) {
				String t = split.Trim();
				if (t.Length > 0) {
					String[] x = t.Split(new char[] { ':' });
					String name = x[0];
					String value = x[1];
					if (name.Equals("CtrlId")) {
						link._ctrlId = value.Trim();
					}
					if (name.Equals("Target")) {
						link._target = value.Trim();
					}
				}
			}
			return link;
		}

		public static void Execute(View view, System.Xml.XmlElement aElement) {
			if (view.Manifest.HyperlinkList != null) {
				//now only handle target for a element
				Hyperlink _link = null;
				foreach (Hyperlink link in view.Manifest.HyperlinkList) {
					if (link._ctrlId == null) {
						_link = link;
						break;
					}
				}
				if (_link != null) {
					aElement.SetAttribute("target", _link._target);
				}
			}
		}

	}
}
