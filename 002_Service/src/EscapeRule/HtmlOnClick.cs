/*
 * Holder of three string properties, Id, ViewId and OnClick, with no logic.
 */
namespace BravoRo.Service.EscapeRule {
	using System;

	
	internal class HtmlOnClick {
		public String Id { get; set; }

		public String ViewId { get; set; }

		public String OnClick { get; set; }
		

		public HtmlOnClick() {
		}
	}
}
