/*
 * Abstract action run with a particle's position and velocity; subclasses define DoStep.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public abstract class ParticleActionStep
	{
		public abstract void DoStep(Vector3 position, Vector3 velocity);
	}
}
