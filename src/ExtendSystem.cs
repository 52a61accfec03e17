/*
 * String-array helpers: GetIntValue parses the entry at a position, giving 0 when the position is
 * out of range or the text is not a number. StartIndexOf pairs entries up to the shorter array and
 * returns the largest end index, or -1 if any pair fails or there are no pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ExtendSystem {
	public static int GetIntValue(this string[] arrayStrings, int posi) {
		int n = 0;
		if (arrayStrings.Length>posi) {
			int.TryParse(arrayStrings[posi], out n);
		}
		return n;
	}
	
	public static int StartIndexOf(this  string[]chaines, string[] findChaines, int posiInChaine, int startErrorPossible) {
		int rn = -1;
		
		int min = Math.Min(chaines.Length, findChaines.Length);
		for (int i = 0; i < min; i++) {
			int n = chaines[i].StartsWidthLastIndex(findChaines[i], posiInChaine, startErrorPossible);
			if (n<0) {
				return  -1;
			}
			rn = Math.Max(rn, n);
	   }
		return rn;
	}
	/// <summary>
	/// Tries the match at posiInChaine, then shifts right up to startErrorPossible extra places,
	/// returning the index after the match. Example: "abXcd", "cd", 0, 3 matches at shift 3,
	/// returning 0+3+2=5.
	/// </summary>
	public static int StartsWidthLastIndex(this string chaine, string findChaine, int posiInChaine, int startErrorPossible) {
		int startError = 0;
		
		if (chaine == findChaine) {
			return startError;
		}
		bool r = chaine.Remove(0, posiInChaine).StartsWith(findChaine);
		while ((!r)&&(startError<=startErrorPossible)) {
			startError += 1;
			try {
				r = chaine.Remove(0, posiInChaine + startError).StartsWith(findChaine);
			} catch (Exception) {
				r = false;
			}
		}
		if (!r) {
			return -1;
		}
		return posiInChaine + startError + findChaine.Length;
	}
}
