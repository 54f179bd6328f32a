namespace Cave
{
	/// <summary>
	/// A creature met in a cell: "goblin", "troll", "dragon" or "wizard".
	/// </summary>
	public class Denizen
	{
		private string type;
		private double toughness;
		private string fightMessage;

		public Denizen(string type)
		{
			this.type = type;
			// A round is won when life >= random(0..99) * Toughness, and a lost round costs
			// random(0..14) * Toughness life.
			switch (type)
			{
				case "goblin":
					toughness = 1.0;
					fightMessage = "The goblin stabs you with its knife.";
					break;
				case "troll":
					toughness = 2.0;
					fightMessage = "The troll batters you with its club.";
					break;
				case "dragon":
					toughness = 4.0;
					fightMessage = "The dragon scorches you with its fiery breath.";
					break;
				case "wizard":
					toughness = 2.0;
					fightMessage = "The wizard strikes you with a bolt of lightning.";
					break;
			}
		}

		public string Type
		{
			get { return type; }
		}

		public double Toughness
		{
			get { return toughness; }
		}

		public string FightMessage
		{
			get { return fightMessage; }
		}

		// Every denizen can be fought.
		public bool CanFight
		{
			get { return true; }
		}

		// Only the wizard can be approached.
		public bool CanApproach
		{
			get { return type == "wizard"; }
		}
	}
}
