/*
 * Picks the scene's lights from a Locator: the first ambient and first directional component it
 * returns, and up to two point lights. Update refreshes these picks and normalizes the chosen
 * directional light's direction in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public class LightingParameters
	{
		/// <summary>
		/// Caps Points and sets its initial capacity.
		/// </summary>
		private static readonly int MAX_POINT_LIGHT_COUNT = 2;

		public AmbientLightComponent Ambient;
		public DirectionalLightComponent Directional;
		public List<PointLightComponent> Points;

		public LightingParameters()
		{
			this.Points = new List<PointLightComponent>(MAX_POINT_LIGHT_COUNT);
		}

		public void Update(
			Locator locator)
		{
			List<FrameworkComponent> ambients = locator.GetComponents(typeof(AmbientLightComponent));
			List<FrameworkComponent> directionals = locator.GetComponents(typeof(DirectionalLightComponent));
			List<FrameworkComponent> points = locator.GetComponents(typeof(PointLightComponent));

			// When none is found the previous pick is kept, not cleared; the directional light
			// behaves the same.
			if (ambients.Count > 0)
			{
				this.Ambient = (AmbientLightComponent)ambients[0];
			}

			if (directionals.Count > 0)
			{
				this.Directional = (DirectionalLightComponent)directionals[0];
			}

			this.Points.Clear();
			for (int i = 0; i < points.Count && i < MAX_POINT_LIGHT_COUNT; i++)
			{
				this.Points.Add((PointLightComponent)points[i]);
			}

			if (this.Directional != null)
			{
				// Normalizing a zero vector yields NaN components, so a zero direction becomes
				// Vector3.Up; both writes change the component itself.
				this.Directional.Direction.Normalize();
				if (float.IsNaN(this.Directional.Direction.X))
				{
					this.Directional.Direction = Vector3.Up;
				}
			}

		}

	}
}
