using UnityEngine;
using System.Collections.Generic;

// Hit chances that come out exact over every hundred draws: one shuffled deck of 100 passes and fails per percentage.
public class GameProbability
{
	Dictionary<int, bool[]> decks = new Dictionary<int, bool[]>();
	Dictionary<int, int> current = new Dictionary<int, int>();

	public bool GetProb(int percent)
	{
		if (percent >= 100)
			return true;
		if (percent <= 0)
			return false;

		if (!decks.ContainsKey(percent) || current[percent] >= 100)
		{
			List<bool> newList = new List<bool>();
			for (int i = 0; i < 100; i++)
				newList.Insert(Random.Range(0, newList.Count + 1), i < percent);
			decks[percent] = newList.ToArray();
			current[percent] = 0;
		}

		bool ret = decks[percent][current[percent]];
		current[percent]++;
		return ret;
	}
}
