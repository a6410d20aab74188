/*
 * Emits EmitCount particles into ParticleSystem at the given position and velocity on each DoStep;
 * ParticleSystem must be set first, and zero or negative counts emit nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particle3DSample;

namespace TalneTix.GameFramework
{
	public class ParticleEmitStep : ParticleActionStep
	{
		public ParticleSystem ParticleSystem;
		public int EmitCount = 1;

		public override void DoStep(Vector3 position, Vector3 velocity)
		{
			for (int i = 0; i < this.EmitCount; i++)
			{
				this.ParticleSystem.AddParticle(position, velocity);
			}
		}

	}
}
