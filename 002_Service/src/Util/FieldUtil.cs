using System;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Handles jet ids: element "_0_1_my:field1", attribute "_0_1_my:field1@attr", text "_0_1_2_:".
	/// An HTML id is a jet id, possibly followed by JetConstant.INNER_SEPARATOR and a suffix.
	/// </summary>
	public class FieldUtil
	{
		/// <summary>splits a jet id at '@': { element jet id, attribute name or "" }</summary>
		public static string[] parseJetId(string jetId)
		{
			int index = jetId.IndexOf('@');
			if (index < 0)
			{
				return new string[] { jetId, "" };
			}
			// Splits at the first '@'. For example, "_0_1_my:field1@attr" gives {
			// "_0_1_my:field1", "attr" }.
			return new string[] { jetId.Substring(0, index), jetId.Substring(index + 1) };
		}

		/// <summary>the jet id of an HTML id: the part before JetConstant.INNER_SEPARATOR</summary>
		public static string getPureJetId(string htmlId)
		{
			int index = htmlId.IndexOf(JetConstant.INNER_SEPARATOR);
			if (index < 0)
			{
				return htmlId;
			}
			// Everything from the first separator on is dropped.
			return htmlId.Substring(0, index);
		}

		/// <summary>
		/// the node name in a jet id, as DOMUtil.getNodeXPathName gives it:
		/// "my:field1" for an element, "@attr" for an attribute
		/// </summary>
		public static string getJetIdNodeName(string jetId)
		{
			string[] parts = parseJetId(getPureJetId(jetId));
			if (parts[1].Length > 0)
			{
				return "@" + parts[1];
			}
			string elementJetId = parts[0];
			// the name starts after the first '_' that is not followed by a coordinate digit
			for (int i = 0; i < elementJetId.Length - 1; i++)
			{
				// For "_0_1_my:field1" the '_' at 4 precedes 'm', giving "my:field1". For
				// "_0_1_2_:" this gives ":". The bound keeps i + 1 in range.
				if (elementJetId[i] == '_' && !Char.IsDigit(elementJetId[i + 1]))
				{
					return elementJetId.Substring(i + 1);
				}
			}
			// With no such '_', the whole id is returned.
			return elementJetId;
		}

		/// <summary>the coordinates of child i: coords followed by i</summary>
		public static int[] nextCoords(int[] coords, int i)
		{
			// For example, { 0, 1 } and 2 give { 0, 1, 2 }, and coords itself is left unchanged.
			int[] childCoords = new int[coords.Length + 1];
			Array.Copy(coords, childCoords, coords.Length);
			childCoords[coords.Length] = i;
			return childCoords;
		}
	}
}
