/*
 * Orders wrapped vertex buffers by their model and material, leaving the ordering itself to
 * ModelAndMaterial.Compare.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class WrappedBufferComparer : IComparer<WrappedVertexBuffer>
	{
		public WrappedBufferComparer()
		{
		}

		public int Compare(WrappedVertexBuffer x, WrappedVertexBuffer y)
		{
			return ModelAndMaterial.Compare(x.ModelAndMaterial, y.ModelAndMaterial);
		}

	}

}
