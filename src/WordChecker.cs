/*
 * Holds comma-separated word lists keyed by their two-letter prefix and answers whether a word is
 * listed, resolving * wildcards. Start splits one list per frame, then sets bFinished.
 * GetLetterWord draws a random word of a given length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WordChecker : MonoBehaviour {

	public TextAsset[] WordPairs;
	public static WordChecker inst;
    Hashtable TreePairs = new Hashtable();

    public static bool bFinished = false;

	IEnumerator Start() {

		inst = this;
		float t1 = Time.time;

		foreach(TextAsset ta in WordPairs) {
			if(ta == null) continue;

			// The key is the asset's first two characters; Hashtable.Add throws if two assets
			// share one.
			string key = ta.text.Substring(0, 2);
			TreePairs.Add(key, new PairGroup(ta.text));
		}

		foreach( DictionaryEntry pair in TreePairs) {
			(pair.Value as PairGroup).Optimize();
			yield return null;
		}

        bFinished = true;
	}
	public bool IsValidWord(string word, bool dig = true) {
		// A word without * is looked up only in its two-letter prefix's group.
		if(word.Length < 3) return false;
		if(word.IndexOf("*") < 0) {
			string key = word.Substring(0, 2);
			if(TreePairs.ContainsKey(key) == false) return false;
			return (TreePairs[key] as PairGroup).IsValid(word);
		}

		// Wildcards expand once; the result is checked with dig off.
		if(dig == false) return false;
		string expanded = ExpandWildCard(word);
		return IsValidWord(expanded, false);
	}
	public string ExpandWildCard(string curWord) {
		string[] letters = {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};

		
		int star = curWord.IndexOf("*", System.StringComparison.InvariantCulture);
		if(star<0) return curWord;

		string part1 = curWord.Substring(0, star);
		string part2 = curWord.Substring(star+1);

		
		// Tries A to Z in the first *, with recursion filling later ones, and returns the first
		// valid word. If none is valid, the input comes back unchanged and IsValidWord rejects it.
		for(int i=0; i<letters.Length; i++) {
			string newString = part1 + letters[i] + part2;
			
			//dig further, meaning reduce the last star with the remaining chars recursivley until we get a full word or sub word
			newString = ExpandWildCard(newString);
			
			if(IsValidWord(newString, false)) {
				return newString;
			}
		}

		return curWord;
	}

	public string GetLetterWord(int letters) {
		string[] starts = {"B", "C", "D", "F", "G", "H", "J", "K", "L", "M", "N", "P"};
		string[] endz = {"A", "E", "I", "O", "U"};
		string pair = string.Empty;
		while(true) {
			// Redraws until the pair is a loaded key, then picks a new pair whenever its group has
			// no word of that length.
			do {
				pair = starts[DRANORIX.Utils.RndRange(0, starts.Length)] + endz[DRANORIX.Utils.RndRange(0, endz.Length)];
			} while(TreePairs.ContainsKey(pair) == false);
			
			string word = (TreePairs[pair] as PairGroup).FindRndWord(letters);
			if(!string.IsNullOrEmpty(word)) {
				return word;
			}
		}
	}	

	public class PairGroup {
		bool bOptimized = false;
		string WordList = string.Empty;
		string[] Words;
		
		public PairGroup(string wordList) {
			WordList = wordList;
		}
		
		public void Optimize() {
			Words = WordList.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);	
			bOptimized = true;
		}
		
		public bool IsValid(string word) {
			if(!bOptimized) Optimize();
			return System.Array.Find(Words, w => w == word) != null;
		}
		
		public string FindRndWord(int letters) {
			// Splits on demand, as IsValid does, when asked before Start has split this list.
			if(!bOptimized) Optimize();
			if(Words == null) return null;

			// Scans from a random index to the end without wrapping, so null means no match in
			// that tail only.
			for(int i=DRANORIX.Utils.RndRange(0, Words.Length); i<Words.Length; i++) {
				if(Words[i].Length == letters) return Words[i];
			}

			return null;
		}
	}
}
