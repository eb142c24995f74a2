/*
 * Extension helpers for trimming, padding, joining and labelling strings, plus conversions between
 * plain text and RTF. The RTF helpers load text into a WPF FlowDocument through a TextRange, apply
 * the standard font size, family and black foreground, and save the range again, using
 * Encoding.Default for the bytes in both directions. Those helpers return null instead of throwing
 * when any step fails, and IsEmptyRtf passes that null on.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ValbeLia.IxtadorCore.Util
{
	//---------------------------------------------------------------------------
	public static class StringUtil
	{
		// Define the standard settings used by the IXTADOR Suite for the rich text
		private const double StandardIxtadorSuiteFontSize = 12.0;
		private const string StandardIxtadorSuiteFontFamily = "Univers LT Std";

		// Black is the standard IXTADOR Suite rich text color
		private static readonly System.Windows.Media.Color StandardIxtadorSuiteForegroundFontColor = System.Windows.Media.Colors.Black;

		/// <summary>
		/// Fixes the string to exactly match the given length by trimming and/or padding
		/// </summary>
		/// <param name="s"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		//---------------------------------------------------------------------------
		public static string TrimPad( this string s, int length )
		{
			// Null or empty input gives length spaces. Shorter input is padded on the left, so
			// "abc" with 5 gives "  abc", and longer input keeps its first characters, so "abcdef"
			// with 4 gives "abcd".
			if( string.IsNullOrEmpty(s) ) return "".PadLeft(length);
			if( s.Length == length ) return s;
			if( s.Length > length ) return s.Substring(0,length);

			return s.PadLeft(length);
		}

		//------------------------------------------
		public static string Trim(this string s, int maximumLength)
		{
			// Cuts to the first maximumLength characters, so "hello" with 3 gives "hel"; shorter
			// strings come back unchanged. A null string throws, because Length is read without a
			// check.
			if (s.Length > maximumLength)
				return s.Substring(0, Math.Min(maximumLength, s.Length));
			return s;
		}

		//------------------------------------------
		public static string Chop(this string s)
		{
			// Drops the last character, so "abc" gives "ab"; null and empty strings come back
			// unchanged.
			return string.IsNullOrEmpty(s) ? s : s.Substring(0, s.Length-1);
		}

		//------------------------------------------
		public static string TrimEvenNulls(this string s)
		{
			// Trims whitespace at both ends but returns null for null instead of throwing.
			return s == null ? s : s.Trim();
		}

		/// <summary>
		/// Replaces leading characters when they occur.
		/// </summary>
		/// <param name="s">The string to be converted.</param>
		/// <param name="leadingCharacterToReplace">The character to be replaced in leading positions.</param>
		/// <param name="replacementCharacter">The replacement for any leading character found.</param>
		/// <returns></returns>
		//------------------------------------------
		public static string ReplaceLeading(this string s, char leadingCharacterToReplace, char replacementCharacter)
		{
			if (s == null) { return (null); }
			// The flag stays true only while each character matches; the first different character
			// ends the replacing. For example "0012030" with '0' and ' ' gives "  12030", and the
			// later zeros stay.
			bool allLeadingNumbers = true;
			StringBuilder newString1 = new StringBuilder();
			foreach (char ch in s)
			{
				if (allLeadingNumbers && leadingCharacterToReplace.Equals(ch))
				{
					newString1.Append(replacementCharacter);
				}
				else
				{
					allLeadingNumbers = false;
					newString1.Append(ch);
				}
			}
			return newString1.ToString();
		}

		//------------------------------------------
		public static string CommaSeparate(this string s0, string s1)
		{
			return s0 + ", " + s1;
		}

		//------------------------------------------
		public static string Join(string s0, string s1)
		{
			return s0 + " " + s1;
		}

		//------------------------------------------
		public static string AddNewLine(this string s)
		{
			// A null string becomes empty first, so the result is always at least
			// Environment.NewLine.
			return (s == null ? string.Empty : s) + System.Environment.NewLine;
		}

		//------------------------------------------
		public static string PlainTextToRtf(this string plainText)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				FlowDocument flowDocument = new FlowDocument();
				TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);

				try
				{
					// Empty text is not loaded, but the formatting and the save still run, giving
					// the RTF of an empty document.
					if (!string.IsNullOrEmpty(plainText))
						textRange.Load(new MemoryStream(Encoding.Default.GetBytes(plainText)), DataFormats.Text);

					// The formatting covers the whole document, since textRange spans ContentStart
					// to ContentEnd.
					textRange.ApplyPropertyValue(TextElement.FontSizeProperty, StandardIxtadorSuiteFontSize);
					textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, StandardIxtadorSuiteFontFamily);
					textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(StandardIxtadorSuiteForegroundFontColor));
					textRange.Save(memoryStream, DataFormats.Rtf);
					return Encoding.Default.GetString(memoryStream.ToArray());
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Identifies a rich text string that is no different from a plain text string.
		/// </summary>
		/// <param name="text">The string to either identify as "empty" or not</param>
		/// <returns>True, when the plain text is an empty string</returns>
		//---------------------------------------------------------------------------
		public static bool? IsEmptyRtf(string text)
		{
			if (null == text) { return (null); }

			bool isRtf = IsRtfText(text);
			string workingText = text;
			// RTF input is reduced to its plain text first; a failed conversion returns null, the
			// same as a null input.
			if (isRtf)
			{
				workingText = RtfToPlainText(text);
				if (null == workingText) { return (null); }
			}

			// Passing the text's own length to Trim(int) keeps every character, so no whitespace
			// is removed: " \r\n" counts as empty, but "  \r\n" does not.
			workingText = workingText.Trim(workingText.Length);

			if (workingText.Length == 0) return true;
			if (workingText.Equals("") || workingText.Equals("\r\n") || workingText.Equals(" \r\n")) return true;
			return false;
		}

		/// <summary>
		/// Create a blank-space string that has been converted into rich text format.
		/// </summary>
		/// <param name="fontFamily">The Font Family to apply to the resulting Text Range (ex. Univers LT Std)</param>
		/// <param name="fontSize">The Font Size to apply to the resulting Text Range.</param>
		/// <returns>The empty string, as a valid representation of Rich Text Format.</returns>
		//---------------------------------------------------------------------------
		public static string CreateEmptyRtf(FontFamily fontFamily, double fontSize)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				FlowDocument flowDocument = new FlowDocument();
				TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);

				try
				{
					// A single space is loaded rather than nothing, so the result holds one
					// formatted character.
					textRange.Load(new MemoryStream(Encoding.Default.GetBytes(" ")), DataFormats.Text);

					// The requested size is divided by 0.75 before it is applied, so a fontSize of
					// 12 is applied as 16.
					double modifiedFontSize = fontSize / 0.75;

					textRange.ApplyPropertyValue(TextElement.FontSizeProperty, modifiedFontSize);
					// A null fontFamily throws here, the catch handles it, and the method returns
					// null.
					textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, fontFamily.Source);
					textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(StandardIxtadorSuiteForegroundFontColor));
					textRange.Save(memoryStream, DataFormats.Rtf);
					return Encoding.Default.GetString(memoryStream.ToArray());
				}
				catch
				{
					return null;
				}
			}
		}

		//------------------------------------------
		public static string RtfToPlainText(this string rtf)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				FlowDocument flowDocument = new FlowDocument();
				TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);

				try
				{
					// Null or empty input is not loaded and gives the plain text of an empty
					// document; malformed RTF makes Load throw, and the method returns null.
					if (!string.IsNullOrEmpty(rtf))
						textRange.Load(new MemoryStream(Encoding.Default.GetBytes(rtf)), DataFormats.Rtf);

					textRange.Save(memoryStream, DataFormats.Text);
					return Encoding.Default.GetString(memoryStream.ToArray());
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Appends plain text to an existing rich text string
		/// </summary>
		/// <param name="richTextFormat"></param>
		/// <param name="plainTextToAppend"></param>
		/// <returns>Returns the new combined string in rich text format</returns>
		//------------------------------------------
		public static string AppendPlainTextToRtf(string richTextFormat, string plainTextToAppend)
		{
			// When there is nothing to append, the original is returned unchanged, even when it is
			// null.
			if (string.IsNullOrEmpty(plainTextToAppend)) return richTextFormat;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				FlowDocument flowDocument = new FlowDocument();

				try
				{
					// Load in what's already been said
					if (!string.IsNullOrEmpty(richTextFormat))
					{
                        // The existing RTF fills the document first; a null or empty original
                        // leaves the document empty, so the result holds only the appended text.
                        TextRange textRangeOriginal = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                        textRangeOriginal.Load(new MemoryStream(Encoding.Default.GetBytes(richTextFormat)), DataFormats.Rtf);
					}

					// Append the new message to the end
					TextRange textRange = new TextRange(flowDocument.ContentEnd, flowDocument.ContentEnd);
					// textRange starts as an empty point at the document end; a newline is put in
					// front of the text so that it starts on a new line after the existing
					// content.
					if (!string.IsNullOrEmpty(plainTextToAppend))
					{
						plainTextToAppend = System.Environment.NewLine + plainTextToAppend;
						textRange.Load(new MemoryStream(Encoding.Default.GetBytes(plainTextToAppend)), DataFormats.Text);
					}

					// Apply standard formats
					textRange.ApplyPropertyValue(TextElement.FontSizeProperty, StandardIxtadorSuiteFontSize);
					// These settings are applied through textRange, the range created at the
					// document end for the appended text, not through a range over the whole
					// document.
					textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, StandardIxtadorSuiteFontFamily);
					textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(StandardIxtadorSuiteForegroundFontColor));

					// Apply to the whole document
					TextRange textRangeToWrite = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
					// The whole document, original plus appended text, is saved as one RTF string.
					textRangeToWrite.Save(memoryStream, DataFormats.Rtf);

					return Encoding.Default.GetString(memoryStream.ToArray());
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Reports whether this string is in the RTF format
		/// </summary>
		/// <param name="test"></param>
		/// <returns></returns>
		//------------------------------------------
		public static bool IsRtfText(this string test)
		{
			if (string.IsNullOrEmpty(test)) return false;
			// Only an exact {\rtf prefix counts, so leading whitespace makes the text read as
			// plain.
			if (test.StartsWith(@"{\rtf")) return true;
			return false;
		}

		//------------------------------------------
		public static string Labelize(this string s)
		{
			// "Name" gives "Name:"; null or empty gives an empty string with no colon.
			return string.IsNullOrEmpty(s) ? string.Empty : s + ":";
		}

		//------------------------------------------
		public static string Labelize(string label, string value)
		{
			// A null label becomes empty, so the result is the value after a single space, while
			// ("Age", "42") gives "Age: 42".
			if (label == null)
				label = string.Empty;
			return Join(Labelize(label), value);
		}

		//------------------------------------------
		public static string Truncate(string value, int maxLength)
		{
			// Null, empty, or a maxLength below 1 returns the value as it is, so ("hello", 0)
			// gives "hello", whereas Trim with 0 would give an empty string.
			if (string.IsNullOrEmpty(value) || maxLength < 1) return value;

			if (value.Length > maxLength)
				return (value.Substring(0, maxLength));

			return value;
		}

		//------------------------------------------
		public static int CompareNoCase( this string string1, string string2)
		{
			// Ordinal comparison that ignores case, returning negative, zero or positive like
			// string.Compare, with null ordered before any string.
			return string.Compare(string1, string2, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Formats a generic text value from Camel Case to Space delimited (ex: "fooBar" to "Foo Bar")
		/// </summary>
		/// <param name="value">the text to format</param>
		/// <param name="initialUpper">Specifies whether the initially formatted char (from lower to upper) is uppercase.</param>
		/// <returns>the formatted string</returns>
		//------------------------------------------
		public static string ParseByCase(this string value, bool initialUpper = true)
		{
			string newval = string.Empty;
			bool lastWasUpper = false;

			// "fooBar" gives "Foo Bar". Runs of capitals stay together, so "getHTTPResponse" gives
			// "Get HTTPResponse", and digits and other non-capitals are handled like lowercase
			// letters. A null value throws.
			foreach (char c in value.ToCharArray())
			{
				if (char.IsUpper(c))
				{
					// A space is added only before a capital that follows a non-capital and is not
					// the first character.
					if (lastWasUpper)
						newval += string.Format("{0}", c);		// append consecutive uppercase characters
					else if (newval.Length > 0)
						newval += string.Format(" {0}", c);		// first lower->upper occurrence after a lower case
					else
						newval += initialUpper ? string.Format("{0}",char.ToUpper(c)) : string.Format("{0}",(c));

					lastWasUpper = true;	// track that the last char was uppercase
				}
				else
				{
					// With initialUpper false, the first character is kept as it is; with true, it
					// is upper-cased.
					if (newval.Length > 0)
						newval += string.Format("{0}", c);			// append a lowercase char
					else
						newval += initialUpper ? string.Format("{0}",char.ToUpper(c)) :	string.Format("{0}",(c));

					lastWasUpper = false;	// track that the last char was lowercase (or any non-uppercase value)
				}
			}

			return newval;
		}

		//--------------------------------------------
		public static string ExtractDigits(this string value)
		{
			// You can optionally use Regex for this, but we don't need the heavier weight tool here.
			StringBuilder newString = new StringBuilder();
			// char.IsDigit accepts decimal digits of any script, so "a1b2c3" gives "123"; a null
			// value throws.
			foreach (char ch in value)
			{
				if (char.IsDigit(ch))
				{
					newString.Append(ch);
				}
			}

			return newString.ToString();
		}

		//---------------------------------------------------------------------------
		public static bool Contains(string source, string compareString)
		{
			if (source == null) return false;
			// Case-insensitive search using the current culture's rules; a null source gives
			// false, and an empty compareString is found at index 0, which gives true.
			return System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(source, compareString, System.Globalization.CompareOptions.IgnoreCase) >= 0;
		}
	}
}
