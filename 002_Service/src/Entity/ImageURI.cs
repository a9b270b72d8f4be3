namespace BravoRo.Service.Entity
{
	/// <summary>
	/// URLs of the stock images of the form pages, kept in the folder "images/" under the web context.
	/// </summary>
	public class ImageURI
	{
		/// <summary>
		/// Ends in "images/". Every image URL and CSS style below is built from this prefix.
		/// </summary>
		private string start;

		public ImageURI(string webContext)
		{
			// A null web context counts as empty, which leaves the relative prefix "images/".
			if (webContext == null)
			{
				webContext = "";
			}
			// The context is joined without adding a separator, so it must end with "/". For
			// example, "/app/" gives "/app/images/".
			start = webContext + "images/";
		}

		/// <summary>
		/// The common URL prefix of all stock images.
		/// </summary>
		public string Start
		{
			get { return start; }
		}

		public string Transparent
		{
			get { return start + "transparent.gif"; }
		}

		public string OptionalArrow
		{
			get { return start + "optional_arrow.gif"; }
		}

		public string CollectionArrow
		{
			get { return start + "collection_arrow.gif"; }
		}

		public string PictureButtonPlaceholder
		{
			get { return start + "picture_button.gif"; }
		}

		public string Delete
		{
			get { return start + "delete.gif"; }
		}

		public string AddressBook
		{
			get { return start + "address_book.gif"; }
		}

		public string MenuCheck
		{
			get { return start + "menu_check.gif"; }
		}

		public string MenuGroup
		{
			get { return start + "menu_group.gif"; }
		}

		/// <summary>
		/// CSS style of the left cell of a context menu separator row.
		/// </summary>
		public string MenuSepLeft
		{
			// The prefix goes unquoted inside url(), so it must not contain spaces, quotes or
			// parentheses.
			get { return "width:18px;height:5px;font-size:1px;background:url(" + start + "menu_sep_left.gif) no-repeat center;"; }
		}

		/// <summary>
		/// CSS style of the middle cell of a context menu separator row.
		/// </summary>
		public string MenuSepMiddle
		{
			get { return "height:5px;font-size:1px;background:url(" + start + "menu_sep_middle.gif) repeat-x center;"; }
		}

		/// <summary>
		/// CSS style of the right cell of a context menu separator row.
		/// </summary>
		public string MenuSepRight
		{
			get { return "width:18px;height:5px;font-size:1px;background:url(" + start + "menu_sep_right.gif) no-repeat center;"; }
		}
	}
}
