/*
 * Whether the selected meshes are the only ones drawn or are hidden.
 */
namespace TalneTix.GameFramework {
	public enum MeshFilterMode {
		DrawSelected,
		HideSelected,
	}
}
