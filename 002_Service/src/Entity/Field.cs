/*
 * Holds one named form value: the key it was created with, its string value, an optional list of
 * integer coordinates and a rich-text flag. ToString joins these into a single space-separated
 * line.
 */
using System.Text;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for Field.
	/// </summary>
	public class Field
	{
		private string    jetId;
		private string    name;
		private string    value;
		private int[]     coords;
        private bool      isRichText;

		public string JetId
		{
			get
			{
				return jetId;
			}
			set
			{
				jetId = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Value
		{
            get {
                return value;
            }
            set {
                this.value = value;
            }
		}

        public bool IsRichText
        {
            get
            {
                return isRichText;
            }
            set
            {
                isRichText = value;
            }
        }

		public int[] Coords
		{
			get
			{
				return coords;
			}
			set
			{
				coords = value;
			}
		}

		/// <summary>
		/// JetId and Name both start out as the key. Later setters can change one of them without
		/// changing the other.
		/// </summary>
		public Field(string key, string value)
		{
			jetId      = key;
			name       = key;
			this.value = value;
		}

		/// <summary>
		/// Field("a", "1") with Coords {10, 20} gives "a 1 10 20". A null Value appends nothing,
		/// which gives "a " followed by any coordinates. Null Coords leaves the coordinates out.
		/// </summary>
		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append(Name);
			buf.Append(" ");
			buf.Append(Value);
			if (coords != null)
			{
				for (int i=0; i<coords.Length; i++)
				{
					buf.Append(" " + coords[i]);
				}
			}
			return buf.ToString();
		}
	}
}
