namespace miraTo {
	/// <summary> Forward/Reverse: the way along a path; LeftSide: the side a wind blows from. </summary>
	public enum Direction {
		Forward,
		Reverse,
		LeftSide
	}
}
