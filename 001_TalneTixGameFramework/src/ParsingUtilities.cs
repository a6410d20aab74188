/*
 * Static helpers that read typed values from XML child elements and simple text formats. Each
 * GetXml method looks up one named child and, when it is absent, returns leaving result untouched,
 * so callers pre-fill defaults and pass them by ref. When present, its text is parsed over result;
 * malformed text or a missing X, Y, Z or W child throws. Most numeric parsing uses the invariant
 * culture, so "1.5" reads the same under any regional setting.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
	public static class ParsingUtilities
	{
		/// <summary>
		/// The element text is used as the asset name; load failures come from ContentManager.Load.
		/// </summary>
		public static void GetXmlAssetPathAndLoadAsset<T>(
			XElement parentElement,
			string childElementName,
			ContentManager contentManager,
			ref T result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}

			result = contentManager.Load<T>(element.Value);
		}

		public static void GetXmlBoolValue(
			XElement parentElement,
			string childElementName,
			ref bool result)
		{
			// Only this helper tolerates a null parentElement; the others dereference it.
			if (parentElement == null)
			{
				return;
			}
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			// bool.Parse accepts "true" or "false" in any letter case with surrounding whitespace;
			// "1" or "yes" throw FormatException.
			result = bool.Parse(element.Value);
		}

		public static void GetXmlInt32Value(
			XElement parentElement,
			string childElementName,
			ref int result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			// E.g. "-12" parses, but "1,000" throws, since thousands separators are not allowed by
			// default.
			result = int.Parse(element.Value, CultureInfo.InvariantCulture.NumberFormat);
		}

		public static void GetXmlFloatValue(
			XElement parentElement,
			string childElementName,
			ref float result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			result = float.Parse(element.Value, CultureInfo.InvariantCulture.NumberFormat);
		}

		public static void GetXmlPointValue(
			XElement parentElement,
			string childElementName,
			ref Point result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			XElement child = element.Element("X");
			// These int.Parse calls use the current culture, unlike the other numeric helpers.
			// Fields are set one at a time, so a bad Y leaves X already written.
			result.X = int.Parse(child.Value);
			child = element.Element("Y");
			result.Y = int.Parse(child.Value);
		}

		public static void GetXmlStringValue(
			XElement parentElement,
			string childElementName,
			ref string result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			result = element.Value;
		}

		public static void GetXmlVector2Value(
			XElement parentElement,
			string childElementName,
			ref Vector2 result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			XElement child = element.Element("X");
			// E.g. child element Pos holding X 1.5 and Y -2 gives (1.5, -2); as with Point, a
			// failure on a later component leaves earlier ones written.
			result.X = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
			child = element.Element("Y");
			result.Y = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
		}

		public static void GetXmlVector3Value(
			XElement parentElement,
			string childElementName,
			ref Vector3 result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			XElement child = element.Element("X");
			result.X = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
			child = element.Element("Y");
			result.Y = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
			child = element.Element("Z");
			result.Z = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
		}

		public static void GetXmlVector4Value(
			XElement parentElement,
			string childElementName,
			ref Vector4 result)
		{
			XElement element = parentElement.Element(childElementName);
			if (element == null)
			{
				return;
			}
			XElement child = element.Element("X");
			result.X = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
			child = element.Element("Y");
			result.Y = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
			child = element.Element("Z");
			result.Z = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
			child = element.Element("W");
			result.W = float.Parse(child.Value, CultureInfo.InvariantCulture.NumberFormat);
		}

		/// <summary>
		/// Expects four comma-separated numbers, e.g. "1,0.5,0,1" gives (1, 0.5, 0, 1); fewer than
		/// four throws IndexOutOfRangeException, extra items are ignored, and spaces around numbers
		/// are allowed.
		/// </summary>
		public static Vector4 ParseVector4(string vector)
		{
			Vector4 value = new Vector4();
			string[] splitValue = vector.Split(new char[] { ',' });
			value.X = float.Parse(splitValue[0], CultureInfo.InvariantCulture.NumberFormat);
			value.Y = float.Parse(splitValue[1], CultureInfo.InvariantCulture.NumberFormat);
			value.Z = float.Parse(splitValue[2], CultureInfo.InvariantCulture.NumberFormat);
			value.W = float.Parse(splitValue[3], CultureInfo.InvariantCulture.NumberFormat);
			return value;
		}

		/// <summary>
		/// Splits on newlines, then each line at the first '=' only, so "a = b=c" gives name "a"
		/// and value "b=c"; Trim also strips a trailing '\r'. A line without '=', including an
		/// empty last line, throws IndexOutOfRangeException. StringDictionary keys ignore case, and
		/// later duplicates overwrite earlier ones.
		/// </summary>
		public static void ParseNameValuePairs(
			string nameValueText,
			ref StringDictionary pairs)
		{
			string[] pairList = nameValueText.Split('\n');
			foreach (string pair in pairList)
			{
				string[] splitPair = pair.Split(new char[] { '=' }, 2);
				string name = splitPair[0].Trim();
				string value = splitPair[1].Trim();
				if (pairs.ContainsKey(name))
				{
					pairs[name] = value;
				}
				else
				{
					pairs.Add(name, value);
				}
			}
		}

	}
}
