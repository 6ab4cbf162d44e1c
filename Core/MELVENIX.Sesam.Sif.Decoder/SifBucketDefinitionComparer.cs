/*
 * Orders bucket index ranges so that a range lying inside another compares as equal, letting a
 * single-index range find its bucket.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketDefinitionComparer : IComparer<ISifBucketDefinitionIndex>
{
    /// <summary>
    /// Returns 1 when this range starts after the other ends and 0 when it lies within the other.
    /// Returns -1 when it ends before the other starts, and throws for any other overlap.
    /// </summary>
    public int Compare(ISifBucketDefinitionIndex thisOne, ISifBucketDefinitionIndex theOther)
    {        
        var test = thisOne.FirstIndexInBucket.CompareTo(theOther.LastIndexInBucket);
        if (test == 1) return 1;

        var improvedTest = thisOne.FirstIndexInBucket.CompareTwoIndices(theOther.FirstIndexInBucket);
        var doneIt = thisOne.LastIndexInBucket.CompareTwoIndices(theOther.LastIndexInBucket);

        if (improvedTest >= 0 && doneIt <= 0)
        {                        
            return 0;
        }
        
        if (thisOne.LastIndexInBucket.CompareTwoIndices(theOther.FirstIndexInBucket) == -1)
        {
            return -1;
        }
        
        throw new Exception("");
    }
}
