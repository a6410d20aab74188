using Microsoft.Xna.Framework.Audio;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Container for a single instance of a SoundEffectInstance and its playback settings
    /// </summary>
    public class SoundCueInstance
    {
        public SoundEffectInstance Instance;
        /// <summary>
        /// DefaultVolume starts at full volume, 1.
        /// </summary>
        public bool Ignore3d;
        public float DefaultVolume = 1;

        public SoundCueInstance()
	    {
            
	    }
    }
}
