namespace TalneTix.GameFramework {
	/// <summary>
	/// Where a screen stands in its on/off transition.
	/// </summary>
	public enum ScreenTransitionState {
		On,
		Off,
		TransitioningOn,
		TransitioningOff,
	}
}
