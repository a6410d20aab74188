/*
 * Component base with a Visible flag that starts true.
 */
namespace TalneTix.GameFramework
{
	public class RenderableComponent :
		FrameworkComponent
	{
		public bool Visible;

		public RenderableComponent()
		{
			this.Visible = true;
		}

		public static bool IsVisible(FrameworkComponent component)
		{
			// Uses as, so any subclass counts here, unlike FrameworkComponent.IsAssignable's fixed
			// list; null or non-renderable components return false.
			RenderableComponent renderable = component as RenderableComponent;
			return (renderable != null && renderable.Visible);
		}
	}
}
