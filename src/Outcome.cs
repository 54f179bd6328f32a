/*
 * Holds one game ending as a result keyword, a gold count and a score. Instances round-trip
 * through a "result,gold,score" text form, sort by score alone, and turn the keyword into a
 * sentence for the player.
 */
using System;
using System.Windows.Forms;

namespace Cave
{
public class Outcome : IComparable
{
  private int gold;
  private string result;
  private int score;

  public int Gold
  {
    get { return gold; }
    set { gold = value; }
  }

    public string Result
  {
    get { return result; }
    set { result = value; }
  }

  public int Score
  {
    get { return score; }
    set { score = value; }
  }

  // Create an outcome from its serialised text form.
  public Outcome(String text)
  {
    // The result is the text before the first comma, so "escaped,3,5" gives Result "escaped", Gold
    // 3 and Score 5. Text with no comma gives -1 here, and Substring then throws.
    int i = text.IndexOf(",");
    Result = text.Substring(0, i);
    string s = text.Substring(i + 1);
    int j = s.IndexOf(",");
    Gold = int.Parse(s.Substring(0, j));
    Score = int.Parse(s.Substring(j + 1));
  }

  public Outcome(String result, int gold)
  {
    Result = result;
    Gold = gold;
    // With no separate score given, the score is the gold count.
    Score = gold;
  }

  public Outcome(String result, int gold, int score)
  {
    Result = result;
    Gold = gold;
    Score = score;
  }

    // Compare to another outcome.
  public int CompareTo(Object obj)
  {
    if (obj is Outcome)
	{
	  Outcome o = (Outcome)obj;
	  // Only Score is compared, so outcomes with equal scores compare as 0 whatever their gold or
	  // result.
	  if (Score < o.Score)
	      return -1;
	  if (Score > o.Score)
	      return 1;
	  return 0;
	}
	else
	  {
	    throw new ArgumentException("Compared object is not an Outcome");
	  }
  }
  // Serialised text form of this structure.
  public override string ToString()
  {
    return result + "," + gold + "," + score;
  }


  // For giving a text description of this structure.
  public string Description()
  {
    switch (Result)
      {
      case "underground":
	return "You are trapped underground.";
      case "escaped":
	// A gold count of 1 reads "1 gold piece."; 0 reads "0 gold pieces."
	return 
	  "You have escaped from the cave with " + Gold + 
	  " gold piece" + Plural(gold) + ".";
      case "toad":
	return "You have been turned into a toad!";
      case "drowned":
	return "You have drowned.";
      case "poisoned":
	return "You have been poisoned.";
      case "dead":
	return "You are dead.";
      default:
	return "Unknown outcome: " + Result;
      }
  }

  private string Plural(int number)
  {
    if (number == 1)
      return "";
    else
      return "s";
  }
}  
}
