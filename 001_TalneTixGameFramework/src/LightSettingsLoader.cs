/*
 * Reads an XML light file and copies colours, directions, positions and radii into the light
 * components a LightingParameters already holds, touching only lights it has. The root's Ambient,
 * Directional0, Point0 and Point1 elements supply the values. Within each of those, an absent
 * value element leaves that field unchanged through the ParsingUtilities early return, but the
 * light element itself has to be present, since those helpers are handed it without a null check.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public class LightSettingsLoader
	{
		public static void Load(
			string path,
			LightingParameters lights)
		{
			using StreamReader reader = File.OpenText(path);
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are rejected and no resolver is set, so a file containing a DOCTYPE throws
			// XmlException and nothing external is loaded.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(reader, settings);
			XDocument document = XDocument.Load(xmlReader);

			if (lights.Ambient != null)
			{
				// The ref passes the component's own field, so parsed values land directly in the
				// live light.
				ParsingUtilities.GetXmlVector4Value(document.Root.Element("Ambient"), "Color", ref lights.Ambient.Color);
			}

			if (lights.Directional != null)
			{
				ParsingUtilities.GetXmlVector4Value(document.Root.Element("Directional0"), "Color", ref lights.Directional.Color);
				ParsingUtilities.GetXmlVector3Value(document.Root.Element("Directional0"), "Direction", ref lights.Directional.Direction);
			}

			// At most two point lights are read, matching the cap LightingParameters.Update
			// applies.
			if (lights.Points.Count > 0)
			{
				ParsingUtilities.GetXmlVector4Value(document.Root.Element("Point0"), "Color", ref lights.Points[0].Color);
				ParsingUtilities.GetXmlVector3Value(document.Root.Element("Point0"), "Position", ref lights.Points[0].Position);
				ParsingUtilities.GetXmlFloatValue(document.Root.Element("Point0"), "Radius", ref lights.Points[0].Radius);
			}
			if (lights.Points.Count > 1)
			{
				ParsingUtilities.GetXmlVector4Value(document.Root.Element("Point1"), "Color", ref lights.Points[1].Color);
				ParsingUtilities.GetXmlVector3Value(document.Root.Element("Point1"), "Position", ref lights.Points[1].Position);
				ParsingUtilities.GetXmlFloatValue(document.Root.Element("Point1"), "Radius", ref lights.Points[1].Radius);
			}

			// The using declaration closes the reader too when parsing throws.
			reader.Close();
		}

	}
}
