/*
 * Deals letters from a pool of 26 entries holding 98 letters in total, each entry with a value and
 * a count. GetNextLetter counts vowels and consonants on the current board (CoreLoopBase, or
 * VIPChallenge when CoreLoopBase is absent) and uses that balance to pick which kind to deal. It
 * then walks forward from a random index to the first fitting letter that is still left.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;
using DRANORIX;

public class LetterGenerator : MonoBehaviour {

	public class Letter
	{
		public string Glyph = string.Empty;
		public int Value;
		/// <summary>
		/// Copies of this letter still in the pool; GetNextLetter decrements it.
		/// </summary>
		public int Left;

		public Letter(string glyph, int value, int total)
		{
			this.Glyph = glyph;
			this.Value = value;
			this.Left = total;
		}
	}

	public static LetterGenerator inst = null;

	List<Letter> spread = new List<Letter>();
	bool		bVowelLast = true;
	string 		lastVowel = string.Empty;
	string		VowelSet = "AEIOU";

	// Use this for initialization
	void Awake () 
	{
		inst = this;
		BuildLetterPool();
	}

	public int	LookupValue(string code)
	{
		string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		int[] values = new int[]{1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10};
		// Example: "K" is at index 10, giving 5; a code not in A to Z gives -1, and the array
		// access throws.
		int	found = letters.IndexOf(code);
		return values[found];
	}
	
	public void BuildLetterPool()
	{
		string letters 		= "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		int [] upperValues 	= new int[]{1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10};
		int [] upperCounts 	= new int[]{9, 2, 2, 4, 12, 2, 3, 2, 9, 1, 1, 4, 2, 6, 8, 2, 1, 6, 4, 6, 4, 2, 2, 1, 2, 1};
		
		spread.Clear();
		for (int i=0; i<upperCounts.Length; i++)
		{
			spread.Add(new Letter(letters[i].ToString(), upperValues[i], upperCounts[i]));
		}
	}

	void GetWeight(ref int consonants, ref int vowels)
	{
		consonants = 0;
		vowels = 0;
		if (CoreLoopBase.inst != null)
		{
			foreach(Tile t in CoreLoopBase.inst._tileList)
			{
				if (IsVowel(t.GetLetter()))
				{
					vowels++;
				}
				else
				{
					consonants++;
				}
			}
		}
		else
		{
			foreach(Tile t in VIPChallenge.inst._tileList)
			{
				if (IsVowel(t.GetLetter()))
				{
					vowels++;
				}
				else
				{
					consonants++;
				}
			}
		}
	}
	
	public Letter GetNextLetter()
	{
		int		vowels = 0;
		int		consonants = 0;
		GetWeight(ref consonants, ref vowels);

		// True when the board has fewer consonants than vowels; the loop below then passes over
		// vowels, so a consonant is dealt.
		bool bWantVowel = consonants < vowels;

		int index = 0;
		if (ChallengeGameCode.gameCodeInst != null)
		{
			index = Utils.RndRange(0, spread.Count);
		}
		else
		{
			index = RndNumbers.inst.RndRange(0, spread.Count);
		}
		int tries = 0;
		// The scan wraps at the end of the list. When bWantVowel is false it passes over
		// consonants and the last vowel dealt. After more than 30 steps the pool is refilled to
		// full counts on every further step.
		while (spread[index].Left == 0 || 
				(bWantVowel && IsVowel(spread[index].Glyph)) || 
				(!bWantVowel && (!IsVowel(spread[index].Glyph) || (!bWantVowel && spread[index].Glyph == lastVowel))))
		{
			index++;
			tries++;
			if (tries > 30)
			{
				BuildLetterPool();
			}
			if (index >= spread.Count) index = 0;
		}

		if (!bWantVowel)
		{
			// Records the vowel dealt so the next vowel turn skips it.
			lastVowel = spread[index].Glyph;
		}
		spread[index].Left--;
		bVowelLast = !bVowelLast;

		return spread[index];
	}

	private bool IsVowel(string letter)
	{
		return (VowelSet.IndexOf(letter) > -1);
	}
}
