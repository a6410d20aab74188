/*
 * Holds the tunable values for one particle system, with defaults set in the field initializers,
 * and fills them from an XML element through Parse using the shared ParsingUtilities helpers. The
 * values come mostly in Min and Max pairs for velocity, colour, size and rotation speed, plus a
 * duration with its randomness, gravity, an end velocity, a group id and a texture name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using TalneTix.GameFramework;
using System.Xml.Linq;

namespace Particle3DSample
{
	public class ParticleSettings
	{
        /// <summary>
        /// The initializer defaults are 100 particles, a one-second duration, white colours, sizes
        /// of 100 and zero gravity. The fields left without an initializer start at zero or null.
        /// </summary>
        public string Name = "";
        public int MaxParticles = 100;

        public int GroupId = 0;

        public string TextureName;

        public float Duration = 1;

        public float DurationRandomness;

        public float EmitterVelocitySensitivity = 1;

        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        public Vector3 Gravity = Vector3.Zero;

        public float EndVelocity = 1;

        public Vector4 MinColor = Color.White.ToVector4();
        public Vector4 MaxColor = Color.White.ToVector4();

        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        // These properties are expressed in radians.
        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        public float AlphaAdjustment;


        /// <summary>
        /// Each field is passed by ref, so the helper writes the parsed value straight into it. The
        /// order of the reads has no effect, since each one reads a separate key from the same
        /// element.
        /// </summary>
        public void Parse(XElement materialNode)
        {
            ParsingUtilities.GetXmlStringValue(materialNode, "Name", ref Name);
            ParsingUtilities.GetXmlInt32Value(materialNode, "GroupId", ref GroupId);
            ParsingUtilities.GetXmlInt32Value(materialNode, "MaxParticles", ref MaxParticles);
            // The XML key is TexturePath while the field is TextureName, so both names must be
            // kept in step when either is renamed.
            ParsingUtilities.GetXmlStringValue(materialNode, "TexturePath", ref TextureName);
            ParsingUtilities.GetXmlFloatValue(materialNode, "Duration", ref Duration);
            ParsingUtilities.GetXmlFloatValue(materialNode, "DurationRandomness", ref DurationRandomness);
            ParsingUtilities.GetXmlFloatValue(materialNode, "EmitterVelocitySensitivity", ref EmitterVelocitySensitivity);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MinHorizontalVelocity", ref MinHorizontalVelocity);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MaxHorizontalVelocity", ref MaxHorizontalVelocity);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MinVerticalVelocity", ref MinVerticalVelocity);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MaxVerticalVelocity", ref MaxVerticalVelocity);
            // Gravity, MinColor and MaxColor are read as vectors; the other values are read as
            // strings, ints or floats.
            ParsingUtilities.GetXmlVector3Value(materialNode, "Gravity", ref Gravity);
            ParsingUtilities.GetXmlFloatValue(materialNode, "EndVelocity", ref EndVelocity);
            ParsingUtilities.GetXmlVector4Value(materialNode, "MinColor", ref MinColor);
            ParsingUtilities.GetXmlVector4Value(materialNode, "MaxColor", ref MaxColor);
            ParsingUtilities.GetXmlFloatValue(materialNode, "AlphaAdjustment", ref AlphaAdjustment);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MinRotateSpeed", ref MinRotateSpeed);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MaxRotateSpeed", ref MaxRotateSpeed);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MinStartSize", ref MinStartSize);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MaxStartSize", ref MaxStartSize);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MinEndSize", ref MinEndSize);
            ParsingUtilities.GetXmlFloatValue(materialNode, "MaxEndSize", ref MaxEndSize);
        }
	}
}
