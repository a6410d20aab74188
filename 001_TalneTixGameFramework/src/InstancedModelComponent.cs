/*
 * Renderable that pairs a Model and Material with a per-instance tint; ToString names it after the
 * model's second bone when one exists, or the class name otherwise.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public class InstancedModelComponent : RenderableComponent {
		public Material Material;
		public Model Model;
		public Vector4 InstanceTint;
		private string m_ModelName;

		public InstancedModelComponent() {
			Material = null;
			Model = null;
			InstanceTint = Vector4.Zero;
		}

		public override string ToString() {
			// The name is computed once and then cached, so assigning a Model later does not
			// change it.
			if(m_ModelName == null) {
				if(Model != null && Model.Bones.Count > 1) {
					m_ModelName = Model.Bones[1].Name;
				}
				else {
					m_ModelName = "InstancedModelComponent";
				}
			}
			return m_ModelName;
		}
	}
}
