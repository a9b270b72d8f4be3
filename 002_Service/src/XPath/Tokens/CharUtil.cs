/*
 * Classifies integer character codes by comparing them against hard-coded code-point values and
 * ranges, without consulting any runtime character tables or culture settings. The four static
 * methods are independent, except that IsNameChar10 calls IsNameStartChar10 first and then only
 * adds further codes, so every code accepted as a name start is also accepted as a name character.
 * No state is kept, so calls can be made in any order and from any thread. Every upper bound in
 * the tables is below 0xD800, so negative codes, UTF-16 surrogate values and any code above the
 * Basic Multilingual Plane get false from every method.
 */
namespace BravoRo.Service.XPath.Tokens {
	/// <summary>
	/// Utility consulting chars. Because class libraries of C# is not able to work hard 
	/// in the domain of i18n, this class is implemented specially.
	/// </summary>
	internal class CharUtil
	{
		/// <summary>
		/// Determine whether the specified char is the white-space character or not.
		/// </summary>
		/// <param name="code">The char code of the specified char to be examined.</param>
		/// <returns><code>true</code> if the specified char is the 
		/// white-space character; otherwise, <code>false</code>.</returns>
		public static bool IsWhiteSpace(int code)
		{
			// Only space, tab, carriage return and line feed count here. Other separators, such as
			// no-break space 0xA0 or line separator 0x2028, fall through to false. Adding a value
			// means extending this one condition.
			if (code == 0x20 || 
				code == 0x9 || 
				code == 0xD || 
				code == 0xA)
			{
				return true;
			}

			// Reached for every other int, including negative values and any code above 0x20,
			// because no range check runs beforehand.
			return false;
		}

		/// <summary>
		/// Determine whether the specified char is the digit or not.
		/// </summary>
		/// <param name="code">The char code of the specified char to be examined.</param>
		/// <returns><b>true</b> if the specified char is the digit; 
		/// otherwise, <b>false</b>.</returns>
		public static bool IsDigit(int code)
		{
			// The check is an inclusive ASCII range, '0' through '9'. For example, 0x35 returns
			// true. The code 0x660 returns false here, even though IsNameChar10 accepts it through
			// its own digit group, so the two methods disagree on what counts as a digit.
			if ((0x30 <= code && code <= 0x39))
			{
				return true;
			}

			// Values below 0x30 and above 0x39 land here, including full-width and other script
			// digits.
			return false;
		}

		/// <summary>
		/// Determine whether the specified char is the name-start-character
		/// of XML 1.0 or not. 
		/// </summary>
		/// <param name="code">The char code of the specified char to be examined.</param>
		/// <returns><code>true</code> if the specified char is the 
		/// name-start-character of XML 1.0; otherwise, <code>false</code>.</returns>
		public static bool IsNameStartChar10(int code)
		{
			// Underscore is the only punctuation accepted as a name start and is tested on its
			// own. Colon 0x3A appears in neither this method nor IsNameChar10, so a name built
			// from these checks can never contain a colon.
			if (code == 0x5F)
			{
				return true;
			}
			else if (
				(0x41 <= code && code <= 0x5A) || (0x61 <= code && code <= 0x7A) ||
				(0xC0 <= code && code <= 0xD6) || (0xD8 <= code && code <= 0xF6) || 
				(0xF8 <= code && code <= 0xFF) || (0x100 <= code && code <= 0x131) || 
				(0x134 <= code && code <= 0x13E) || (0x141 <= code && code <= 0x148) || 
				(0x14A <= code && code <= 0x17E) || (0x180 <= code && code <= 0x1C3) || 
				(0x1CD <= code && code <= 0x1F0) || (0x1F4 <= code && code <= 0x1F5) ||
				(0x1FA <= code && code <= 0x217) || (0x250 <= code && code <= 0x2A8) || 
				(0x2BB <= code && code <= 0x2C1) || 0x386 == code || 
				(0x388 <= code && code <= 0x38A) || 0x38C == code || 
				(0x38E <= code && code <= 0x3A1) || (0x3A3 <= code && code <= 0x3CE) || 
				(0x3D0 <= code && code <= 0x3D6) || 0x3DA == code || 0x3DC == code || 
				0x3DE == code || 0x3E0 == code || (0x3E2 <= code && code <= 0x3F3) || 
				(0x401 <= code && code <= 0x40C) || (0x40E <= code && code <= 0x44F) || 
				(0x451 <= code && code <= 0x45C) || (0x45E <= code && code <= 0x481) || 
				(0x490 <= code && code <= 0x4C4) || (0x4C7 <= code && code <= 0x4C8) || 
				(0x4CB <= code && code <= 0x4CC) || (0x4D0 <= code && code <= 0x4EB) || 
				(0x4EE <= code && code <= 0x4F5) || (0x4F8 <= code && code <= 0x4F9) || 
				(0x531 <= code && code <= 0x556) || 0x559 == code || 
				(0x561 <= code && code <= 0x586) || (0x5D0 <= code && code <= 0x5EA) ||
				(0x5F0 <= code && code <= 0x5F2) || (0x621 <= code && code <= 0x63A) || 
				(0x641 <= code && code <= 0x64A) || (0x671 <= code && code <= 0x6B7) || 
				(0x6BA <= code && code <= 0x6BE) || (0x6C0 <= code && code <= 0x6CE) || 
				(0x6D0 <= code && code <= 0x6D3) || 0x6D5 == code || 
				(0x6E5 <= code && code <= 0x6E6) || (0x905 <= code && code <= 0x939) || 
				0x93D == code || (0x958 <= code && code <= 0x961) || 
				(0x985 <= code && code <= 0x98C) || (0x98F <= code && code <= 0x990) || 
				(0x993 <= code && code <= 0x9A8) || (0x9AA <= code && code <= 0x9B0) || 
				0x9B2 == code || (0x9B6 <= code && code <= 0x9B9) || 
				(0x9DC <= code && code <= 0x9DD) || (0x9DF <= code && code <= 0x9E1) || 
				(0x9F0 <= code && code <= 0x9F1) || (0xA05 <= code && code <= 0xA0A) || 
				(0xA0F <= code && code <= 0xA10) || (0xA13 <= code && code <= 0xA28) || 
				(0xA2A <= code && code <= 0xA30) || (0xA32 <= code && code <= 0xA33) || 
				(0xA35 <= code && code <= 0xA36) || (0xA38 <= code && code <= 0xA39) || 
				(0xA59 <= code && code <= 0xA5C) || 0xA5E == code || 
				(0xA72 <= code && code <= 0xA74) || (0xA85 <= code && code <= 0xA8B) || 
				0xA8D == code || (0xA8F <= code && code <= 0xA91) || 
				(0xA93 <= code && code <= 0xAA8) || (0xAAA <= code && code <= 0xAB0) || 
				(0xAB2 <= code && code <= 0xAB3) || (0xAB5 <= code && code <= 0xAB9) || 
				0xABD == code || 0xAE0 == code || (0xB05 <= code && code <= 0xB0C) || 
				(0xB0F <= code && code <= 0xB10) || (0xB13 <= code && code <= 0xB28) || 
				(0xB2A <= code && code <= 0xB30) || (0xB32 <= code && code <= 0xB33) || 
				(0xB36 <= code && code <= 0xB39) || 0xB3D == code || 
				(0xB5C <= code && code <= 0xB5D) || (0xB5F <= code && code <= 0xB61) || 
				(0xB85 <= code && code <= 0xB8A) || (0xB8E <= code && code <= 0xB90) || 
				(0xB92 <= code && code <= 0xB95) || (0xB99 <= code && code <= 0xB9A) || 
				0xB9C == code || (0xB9E <= code && code <= 0xB9F) || 
				(0xBA3 <= code && code <= 0xBA4) || (0xBA8 <= code && code <= 0xBAA) || 
				(0xBAE <= code && code <= 0xBB5) || (0xBB7 <= code && code <= 0xBB9) || 
				(0xC05 <= code && code <= 0xC0C) || (0xC0E <= code && code <= 0xC10) || 
				(0xC12 <= code && code <= 0xC28) || (0xC2A <= code && code <= 0xC33) || 
				(0xC35 <= code && code <= 0xC39) || (0xC60 <= code && code <= 0xC61) || 
				(0xC85 <= code && code <= 0xC8C) || (0xC8E <= code && code <= 0xC90) || 
				(0xC92 <= code && code <= 0xCA8) || (0xCAA <= code && code <= 0xCB3) || 
				(0xCB5 <= code && code <= 0xCB9) || 0xCDE == code || 
				(0xCE0 <= code && code <= 0xCE1) || (0xD05 <= code && code <= 0xD0C) || 
				(0xD0E <= code && code <= 0xD10) || (0xD12 <= code && code <= 0xD28) || 
				(0xD2A <= code && code <= 0xD39) || (0xD60 <= code && code <= 0xD61) || 
				(0xE01 <= code && code <= 0xE2E) || 0xE30 == code || 
				(0xE32 <= code && code <= 0xE33) || (0xE40 <= code && code <= 0xE45) || 
				(0xE81 <= code && code <= 0xE82) || 0xE84 == code || 
				(0xE87 <= code && code <= 0xE88) || 0xE8A == code || 
				0xE8D == code || (0xE94 <= code && code <= 0xE97) || 
				(0xE99 <= code && code <= 0xE9F) || (0xEA1 <= code && code <= 0xEA3) || 
				0xEA5 == code || 0xEA7 == code || 
				(0xEAA <= code && code <= 0xEAB) || (0xEAD <= code && code <= 0xEAE) || 
				0xEB0 == code || (0xEB2 <= code && code <= 0xEB3) || 0xEBD == code || 
				(0xEC0 <= code && code <= 0xEC4) || (0xF40 <= code && code <= 0xF47) || 
				(0xF49 <= code && code <= 0xF69) || (0x10A0 <= code && code <= 0x10C5) || 
				(0x10D0 <= code && code <= 0x10F6) || 0x1100 == code || 
				(0x1102 <= code && code <= 0x1103) || 
				(0x1105 <= code && code <= 0x1107) || 0x1109 == code || 
				(0x110B <= code && code <= 0x110C) || (0x110E <= code && code <= 0x1112) || 
				0x113C == code || 0x113E == code || 0x1140 == code || 0x114C == code || 
				0x114E == code || 0x1150 == code || 
				(0x1154 <= code && code <= 0x1155) || 0x1159 == code || 
				(0x115F <= code && code <= 0x1161) || 0x1163 == code || 0x1165 == code || 
				0x1167 == code || 0x1169 == code || 
				(0x116D <= code && code <= 0x116E) || 
				(0x1172 <= code && code <= 0x1173) || 0x1175 == code || 0x119E == code || 
				0x11A8 == code || 0x11AB == code || 
				(0x11AE <= code && code <= 0x11AF) || 
				(0x11B7 <= code && code <= 0x11B8) || 0x11BA == code || 
				(0x11BC <= code && code <= 0x11C2) || 0x11EB == code || 0x11F0 == code || 
				0x11F9 == code || (0x1E00 <= code && code <= 0x1E9B) || 
				(0x1EA0 <= code && code <= 0x1EF9) || 
				(0x1F00 <= code && code <= 0x1F15) || 
				(0x1F18 <= code && code <= 0x1F1D) || 
				(0x1F20 <= code && code <= 0x1F45) || 
				(0x1F48 <= code && code <= 0x1F4D) || 
				(0x1F50 <= code && code <= 0x1F57) || 0x1F59 == code || 0x1F5B == code || 
				0x1F5D == code || (0x1F5F <= code && code <= 0x1F7D) || 
				(0x1F80 <= code && code <= 0x1FB4) || 
				(0x1FB6 <= code && code <= 0x1FBC) || 0x1FBE == code || 
				(0x1FC2 <= code && code <= 0x1FC4) || 
				(0x1FC6 <= code && code <= 0x1FCC) || 
				(0x1FD0 <= code && code <= 0x1FD3) || 
				(0x1FD6 <= code && code <= 0x1FDB) || 
				(0x1FE0 <= code && code <= 0x1FEC) || 
				(0x1FF2 <= code && code <= 0x1FF4) || 
				(0x1FF6 <= code && code <= 0x1FFC) || 0x2126 == code || 
				(0x212A <= code && code <= 0x212B) || 0x212E == code || 
				(0x2180 <= code && code <= 0x2182) || 
				(0x3041 <= code && code <= 0x3094) || 
				(0x30A1 <= code && code <= 0x30FA) || 
				(0x3105 <= code && code <= 0x312C) || 
				(0xAC00 <= code && code <= 0xD7A3) || 
				(0x4E00 <= code && code <= 0x9FA5) || 0x3007 == code || 
				(0x3021 <= code && code <= 0x3029)
				)
			{
				// The ranges are inclusive and joined by OR, so their order does not change the
				// result; for example, the 0xAC00 block is listed before the 0x4E00 block.
				// Evaluation stops at the first match. Worked cases: 0x41 ('A') matches the second
				// test and returns true. 0xD7 falls in the gap between 0xC0-0xD6 and 0xD8-0xF6, so
				// it returns false.
				return true;
			}

			// False for anything outside the lists. This includes all ASCII digits, '-' and '.',
			// which IsNameChar10 admits only after the first character. It also includes every
			// code above 0xD7A3.
			return false;
		}

		/// <summary>
		/// Determine whether the specified char is the name character
		/// of XML 1.0 (<b>NOT the name start character</b> of XML 1.0) or not. 
		/// </summary>
		/// <param name="code">The char code of the specified char to be examined.</param>
		/// <returns><code>true</code> if the specified char is the 
		/// name character of XML 1.0 (<b>NOT the name start character</b> of 
		/// XML 1.0); otherwise, <code>false</code>.</returns>
		public static bool IsNameChar10(int code)
		{
			// Testing the start set first keeps every name-start code a valid name code. The
			// branches below only widen the set and never remove a code. Any change to
			// IsNameStartChar10 therefore changes this method's result as well.
			if (IsNameStartChar10(code))
			{
				return true;
			}
			else if (((0x30 <= code && code <= 0x39) ||     // namechar 10
						(0x660 <= code && code <= 0x669) ||
						(0x6F0 <= code && code <= 0x6F9) ||
						(0x966 <= code && code <= 0x96F) ||
						(0x9E6 <= code && code <= 0x9EF) ||
						(0xA66 <= code && code <= 0xA6F) ||
						(0xAE6 <= code && code <= 0xAEF) ||
						(0xB66 <= code && code <= 0xB6F) ||
						(0xBE7 <= code && code <= 0xBEF) ||
						(0xC66 <= code && code <= 0xC6F) ||
						(0xCE6 <= code && code <= 0xCEF) ||
						(0xD66 <= code && code <= 0xD6F) ||
						(0xE50 <= code && code <= 0xE59) ||
						(0xED0 <= code && code <= 0xED9) ||
						(0xF20 <= code && code <= 0xF29)
				) ||
				0x2E == code || 0x2D == code || 0x5F == code ||
						(0x300 <= code && code <= 0x345) ||     // from appendix B of XML 1.0
						(0x360 <= code && code <= 0x361) ||
						(0x483 <= code && code <= 0x486) ||
						(0x591 <= code && code <= 0x5A1) ||
						(0x5A3 <= code && code <= 0x5B9) ||
						(0x5BB <= code && code <= 0x5BD) ||
						0x5BF == code ||
						(0x5C1 <= code && code <= 0x5C2) ||
						0x5C4 == code ||
						(0x64B <= code && code <= 0x652) ||
						0x670 == code ||
						(0x6D6 <= code && code <= 0x6E4) ||
						(0x6E7 <= code && code <= 0x6E8) ||
						(0x6EA <= code && code <= 0x6ED) ||
						(0x901 <= code && code <= 0x903) ||
						0x93C == code ||
						(0x93E <= code && code <= 0x94C) ||
						0x94D == code ||
						(0x951 <= code && code <= 0x954) ||
						(0x962 <= code && code <= 0x963) ||
						(0x981 <= code && code <= 0x983) ||
						0x9BC == code ||
						(0x9BE <= code && code <= 0x9C4) ||
						(0x9C7 <= code && code <= 0x9C8) ||
						(0x9CB <= code && code <= 0x9CD) ||
						0x9D7 == code ||
						(0x9E2 <= code && code <= 0x9E3) ||
						0xA02 == code ||
						0xA3C == code ||
						(0xA3E <= code && code <= 0xA42) ||
						(0xA47 <= code && code <= 0xA48) ||
						(0xA4B <= code && code <= 0xA4D) ||
						(0xA70 <= code && code <= 0xA71) ||
						(0xA81 <= code && code <= 0xA83) ||
						0xABC == code ||
						(0xABE <= code && code <= 0xAC5) ||
						(0xAC7 <= code && code <= 0xAC9) ||
						(0xACB <= code && code <= 0xACD) ||
						(0xB01 <= code && code <= 0xB03) ||
						0xB3C == code ||
						(0xB3E <= code && code <= 0xB43) ||
						(0xB47 <= code && code <= 0xB48) ||
						(0xB4B <= code && code <= 0xB4D) ||
						(0xB56 <= code && code <= 0xB57) ||
						(0xB82 <= code && code <= 0xB83) ||
						(0xBBE <= code && code <= 0xBC2) ||
						(0xBC6 <= code && code <= 0xBC8) ||
						(0xBCA <= code && code <= 0xBCD) ||
						0xBD7 == code ||
						(0xC01 <= code && code <= 0xC03) ||
						(0xC3E <= code && code <= 0xC44) ||
						(0xC46 <= code && code <= 0xC48) ||
						(0xC4A <= code && code <= 0xC4D) ||
						(0xC55 <= code && code <= 0xC56) ||
						(0xC82 <= code && code <= 0xC83) ||
						(0xCBE <= code && code <= 0xCC4) ||
						(0xCC6 <= code && code <= 0xCC8) ||
						(0xCCA <= code && code <= 0xCCD) ||
						(0xCD5 <= code && code <= 0xCD6) ||
						(0xD02 <= code && code <= 0xD03) ||
						(0xD3E <= code && code <= 0xD43) ||
						(0xD46 <= code && code <= 0xD48) ||
						(0xD4A <= code && code <= 0xD4D) ||
						0xD57 == code ||
						0xE31 == code ||
						(0xE34 <= code && code <= 0xE3A) ||
						(0xE47 <= code && code <= 0xE4E) ||
						0xEB1 == code ||
						(0xEB4 <= code && code <= 0xEB9) ||
						(0xEBB <= code && code <= 0xEBC) ||
						(0xEC8 <= code && code <= 0xECD) ||
						(0xF18 <= code && code <= 0xF19) ||
						0xF35 == code ||
						0xF37 == code ||
						0xF39 == code ||
						(0xF3E <= code && code <= 0xF3F) ||
						(0xF71 <= code && code <= 0xF84) ||
						(0xF86 <= code && code <= 0xF8B) ||
						(0xF90 <= code && code <= 0xF95) ||
						0xF97 == code ||
						(0xF99 <= code && code <= 0xFAD) ||
						(0xFB1 <= code && code <= 0xFB7) ||
						0xFB9 == code ||
						(0x20D0 <= code && code <= 0x20DC) ||
						0x20E1 == code ||
						(0x302A <= code && code <= 0x302F) ||
						(0x3099 <= code && code <= 0x309A)
				)    //  from appendix B of XML 1.0, third edition.
			{
				// Reached when the code is in the digit group, is '.', '-' or '_', or is in the
				// long list of ranges after them. Worked case for 0x2D ('-'): IsNameStartChar10 is
				// false and the digit group is false, but 0x2D equals the literal test, so the
				// result is true. A hyphen can therefore continue a name but not begin one. The
				// underscore test here repeats the start check and adds nothing.
				return true;
			}
			else if (code == 0xB7 || code == 0x2D0 || code == 0x2D1 ||
				code == 0x387 || code == 0x640 ||
				code == 0xE46 || code == 0xEC6 ||
				code == 0x3005 ||
				(0x3031 <= code && code <= 0x3035) ||
				(0x309D <= code && code <= 0x309E) ||
				(0x30FC <= code && code <= 0x30FE)
				)   // from appendix B of XML 1.0, FOURTH edition.
			{
				// This third group is checked only after the first two have failed. Worked case
				// for 0xB7: it is below 0xC0, so no start range matches, and it is below 0x300 and
				// is not '.', '-' or '_', so the second group misses. It equals the first literal
				// here, so the result is true. Likewise, 0x3005 is reached only through this
				// branch.
				return true;
			}

			// False for every other code. Examples are colon 0x3A, space 0x20, '/' 0x2F and any
			// code above 0xD7A3, since the highest bound in any of the three groups is 0xD7A3.
			return false;
		}
	}
}
