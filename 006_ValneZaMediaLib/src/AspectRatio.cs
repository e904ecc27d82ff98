namespace ValneZa.MediaLib
{
	/// <summary>
	/// The comments give what each ratio fills without extra space.
	/// </summary>
	public enum AspectRatio
	{
		None = 0,
		A4_3 = 1,	// no space on sides and top/bottom
		A16_9 = 2,	// no space on top/bottom
		A14_9 = 3
	}
}
