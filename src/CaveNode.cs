namespace Cave
{
	/// <summary>
	/// One cell of the cave. A struct, so that FormMain can set the members of its array's
	/// elements in place.
	/// </summary>
	public struct CaveNode
	{
		public bool Explored { get; set; }
		public bool Cavern { get; set; }
		public bool LinkNorth { get; set; }
		public bool LinkSouth { get; set; }
		public bool LinkEast { get; set; }
		public bool LinkWest { get; set; }
		public bool LinkUp { get; set; }
		public bool LinkDown { get; set; }
		public bool Trap { get; set; }
		// Set when the player put gold here, so that it is not picked up again by itself.
		public bool GoldPut { get; set; }
		public int Treasure { get; set; }
		public Denizen Denizen { get; set; }
	}
}
