/*
 * How a 2D collision is resolved; NotSpecified is the default value.
 */
namespace TalneTix.GameFramework {
	public enum Collision2dResponse {
		NotSpecified,
		BlockSelf,
		BlockOther,
		PassThrough
	}
}
