using System.Collections.Generic;

namespace TalneTix.GameFramework {
	/// <summary>
	/// Sorts ModelLists so that their ModelComponent lists are contiguous in the ModelAndMaterial comparison.
	/// </summary>
	public class ModelListComparer : IComparer<List<ModelComponent>> {
		public ModelListComparer() {
		}

		public int Compare(List<ModelComponent> x, List<ModelComponent> y) {
			// Only the first element of each list is compared, so both lists must be non-empty.
			return ModelAndMaterial.Compare(x[0].ModelAndMaterial, y[0].ModelAndMaterial);
		}
	}
}
