/*
 * A pooled point light that starts at full brightness, fades out over 0.4 seconds and then returns
 * itself to the pool.
 */
using System;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class DieLight : GameObject, IPooledObject
	{
		public Vector2 Position
		{
			get { return m_Light.Center; }
			set { m_Light.Center = value; }
		}

		private PointSpriteLightComponent m_Light;
		private float m_LifeTimer;
		private float m_LifeDurationSeconds = 0.4f;
		private double m_AlphaCurveExponent = 0.3d;
		private float m_LightMax = 1f;

		public DieLight()
		{
			AddComponent(new UpdateableComponent(OnUpdate));
		}

		public void Initialize(GameObject temporaryParent)
		{
			// The light is built only on first use, so a reused instance keeps the same component
			// and only resets its timer.
			if (m_Light == null)
			{
				m_Light = new PointSpriteLightComponent();
				m_Light.UseCameraPositioning = true;
				m_Light.Size = Tile.SIZE * 5;
				m_Light.Color = new Vector4(1f, 1f, 1f, m_LightMax);
				AddComponent(m_Light);
			}

			Name = "DieLight";
			m_LifeTimer = 0f;
		}

		private void OnUpdate(GameTime gameTime)
		{
			float dt = gameTime.Dt();

			if(Parent == null)
				return;

			m_LifeTimer += dt;
			if(m_LifeTimer < m_LifeDurationSeconds)
			{
				// Alpha follows percentRemain to the power 0.3. Halfway through, 0.5^0.3 is about
				// 0.81, so the light stays bright and falls off sharply near the end.
				float percentRemain = 1f - m_LifeTimer / m_LifeDurationSeconds;
				m_Light.Color.W = (float)Math.Pow(percentRemain, m_AlphaCurveExponent) * m_LightMax;
				return;
			}

			ObjectPool.GiveBack(this);
		}
	}
}
