/*
 * Picks one of several items at random by weight. The weights are percentages meant to sum to 100,
 * kept in a list parallel to objects. count tracks how many entries are live: Add and Remove keep
 * both lists at that length, and RemoveAt also rescales the rest through ValidateWeightings. A
 * non-negative forcedOption makes the picks return that index unless told to ignore it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProbabilitySet<T> {
	public int count;
	public float overflow;

	public List<T> objects = new List<T>();
	[Delayed]
	public List<float> weightings = new List<float>();

	public int forcedOption = -1;

	public ProbabilitySet(T _startItem) {
		count = 1;
		objects.Add(_startItem);
		// The first item holds all 100 percent.
		weightings.Add(100f);
	}

	public void Add(T newObject) {
		count++;
		objects.Add(newObject);

		// New items start at weight 0, so they are not picked until the weights are changed.
		weightings.Add(0f);

		while (objects.Count > count) {
			objects.RemoveAt(objects.Count - 1);
		}
		while (weightings.Count > count) {
			weightings.RemoveAt(weightings.Count - 1);
		}
	}

	public void Remove() {
		if (count > 0) {
			count--;
			objects.RemoveAt(count);

			weightings[0] += weightings[count];
			weightings.RemoveAt(count);
		}
	}

	public void RemoveAt(int i) {
		if (count > 0 && count >= i - 1) {
			count--;
			objects.RemoveAt(i);
			weightings.RemoveAt(i);

			ValidateWeightings();
		}
	}

	/// <summary>
	/// Spreads the gap to 100 over the items in proportion to their weights: 30 and 20 left after
	/// removing a 50 give a gap of 50 and become 60 and 40.
	/// </summary>
	public void ValidateWeightings() {
		float remainingWeight = 100f;
		float nonRemainingWeight = 0f;
		for (int i = 0; i < count; i++) {
			remainingWeight -= weightings[i];
			nonRemainingWeight += weightings[i];
		}
		// With no weight left to scale, the items share the whole evenly.
		if (nonRemainingWeight == 0f) {
			EvenlyDistribute();
			return;
		}

		for (int i = 0; i < count; i++) {
			float percentage = weightings[i] / nonRemainingWeight;
			percentage = remainingWeight * percentage;
			weightings[i] += percentage;
		}
	}

	public void EvenlyDistribute() {
		float EvenPercentage = (100f / count);
		for (int i = 0; i < count; i++) {
			weightings[i] = EvenPercentage;
		}
	}

	public int GetRandom(bool ignoreForcedOption = false) {
		if(!ignoreForcedOption && forcedOption >= 0) {
			return forcedOption;
		}

		// Walks the weights until the draw runs out: with 60 and 40, a draw of 75 leaves 15 after
		// the first and goes negative at the second, returning 1.
		float random = Random.Range(0f, 100f);
		for (int i = 0; i < count; i++) {
			random -= weightings[i];
			if (random < 0f) {
				return i;
			}
		}
		// Reached when the weights sum below 100 and the draw lands above them; this overload
		// returns 0, while the out overloads report index -1.
		return 0;
	}

	public T GetRandom(out int index, bool ignoreForcedOption = false) {
		if (!ignoreForcedOption) {
			index = forcedOption;
			if (forcedOption >= 0)
				return objects[forcedOption];
		}

		float random = Random.Range(0f, 100f);
		for (int i = 0; i < count; i++) {
			random -= weightings[i];
			if (random < 0f) {
				index = i;
				return objects[i];
			}
		}

		index = -1;
		return objects[0];
	}

	public T GetRandom(out int index, bool ignoreForcedOption = false, params int[] indicesToIgnore) {
		if (!ignoreForcedOption) {
			index = forcedOption;
			if (forcedOption >= 0)
				return objects[forcedOption];
		}

		// The draw range shrinks by the ignored weights: with 50, 30 and 20 and index 0 ignored,
		// draws fall between 0 and 50 across the other two.
		float totalWeights = 100f;
		for (int i = 0, len = indicesToIgnore.Length; i < len; i++) {
			totalWeights -= weightings[indicesToIgnore[i]];
		}

		float random = Random.Range(0f, totalWeights);
		for (int i = 0; i < count; i++) {
			if (System.Array.IndexOf(indicesToIgnore, i) != -1)
				continue;

			random -= weightings[i];
			if (random < 0f) {
				index = i;
				return objects[i];
			}
		}

		index = -1;
		return objects[0];
	}
}
