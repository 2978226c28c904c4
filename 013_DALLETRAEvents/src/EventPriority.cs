namespace DALLETRA.Events
{
	///<summary>Event priorities that can be applied when using event notifications.</summary>
	public enum EventPriority
	{
		///<summary>This is the highest priority.</summary>
		Highest	= -2,
		///<summary>Higher than <see cref="EventPriority.Default"/>.</summary>
		Higher	= -1,
		///<summary>Normal.</summary>
		Default	= 0,
		///<summary>Lower than <see cref="EventPriority.Default"/>.</summary>
		Lower	= 1,
		///<summary>This is the lowest priority.</summary>
		Lowest	= 2
	}
}
