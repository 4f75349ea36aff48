/*
 * Serves repeatable values from a fixed list of integers read from a text asset, one per line,
 * using a static cursor that other code can set.
 */
using UnityEngine;
using System;

public class RndNumbers : MonoBehaviour
{
    #region Variables
    public static RndNumbers inst = null;
    public static uint seed;
    public TextAsset nums;

    int[] iNums = new int[1000];
    #endregion

    void Awake()
    {
        inst = this;    
    }

    void Start() {
        // Splits on newline; empty pieces, such as after a trailing newline, are skipped.
        string[] numArr = nums.text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        for( int i = 0; i < numArr.Length; ++i )
            iNums[i] = int.Parse(numArr[i]);
    }
    
    public int RndRange( int min, int max ) {
        ++seed;
        if (seed >= iNums.Length)
            seed = 0;
        // The cursor advances before reading, so seed 4 reads entry 5 and seed 999 wraps to entry
        // 0. With min 2, max 5 and an entry of 7 the result is 2 + 7 % 3 = 3.
        return ( min + iNums[seed] % (max-min) );
    }
}
