/*
 * Builds one-, two- or three-component indices and derives coarser codes from them by integer
 * division. Every SifIndexCode method raises a divisor below 1 to 1 and picks its formula by the
 * index's runtime type. An unknown type yields a zero three-component index, or 0 from
 * GetIndexNumber. SifIndexFactory maps arrays or int arguments to SifIndexOne, SifIndexTwo or
 * SifIndexThree.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core;

public static class SifIndexCode
{
    /// <summary>
    /// The result keeps the input's arity. Three components are each divided by d. With two
    /// components, the first is divided by d squared and the second by d. A single component is
    /// divided by d squared and then multiplied by d. With d = 128, (300, 5, 1000) gives (2, 0, 7),
    /// (40000, 300) gives (2, 2), and (40000) gives 256.
    /// </summary>
    public static ISifIndex GetIndexCodeForBuckets(ISifIndex sifIndex, long indexCodeDivisor = 128)
    {
        // Keeps the divisor at least 1 so the divisions cannot divide by zero; for example, 0 or
        // -5 becomes 1.
        if (indexCodeDivisor < 1)
        {
            indexCodeDivisor = 1;
        }

        switch (sifIndex)
        {
            case SifIndexThree: // IJK
                return SifIndexFactory.Create(sifIndex.FirstIndex / (int)indexCodeDivisor, sifIndex.SecndIndex / (int)indexCodeDivisor, sifIndex.ThirdIndex / (int)indexCodeDivisor);
            case SifIndexTwo: // IJk
                return SifIndexFactory.Create(sifIndex.FirstIndex / ((int)indexCodeDivisor * (int)indexCodeDivisor), sifIndex.SecndIndex / (int)indexCodeDivisor);
            case SifIndexOne: // Ijk
                return SifIndexFactory.Create(sifIndex.FirstIndex / ((int)indexCodeDivisor * (int)indexCodeDivisor) * (int)indexCodeDivisor);
            default:
                return SifIndexFactory.Create(0, 0, 0);
        }
    }

    public static ISifIndex GetIndexCode(ISifIndex sifIndex, long indexCodeDivisor = 128)
    {
        if (indexCodeDivisor < 1)
        {
            indexCodeDivisor = 1;
        }

        switch (sifIndex)
        {
            case SifIndexThree: // IJK
                return SifIndexFactory.Create(sifIndex.FirstIndex / (int)indexCodeDivisor, sifIndex.FirstIndex / (int)indexCodeDivisor, sifIndex.FirstIndex / (int)indexCodeDivisor);
            case SifIndexTwo: // IJk
                return SifIndexFactory.Create(sifIndex.FirstIndex / (int)indexCodeDivisor, sifIndex.FirstIndex / (int)indexCodeDivisor);
            case SifIndexOne: // Ijk
                return SifIndexFactory.Create(sifIndex.FirstIndex / (int)indexCodeDivisor);
            default:
                return SifIndexFactory.Create(0, 0, 0);
        }
    }

    /// <summary>
    /// Gives FirstIndex / d for every index arity; for example, FirstIndex 300 with d = 128 gives
    /// 2.
    /// </summary>
    public static int GetIndexNumber(ISifIndex sifIndex, long indexCodeDivisor = 128)
    {
        if (indexCodeDivisor < 1)
        {
            indexCodeDivisor = 1;
        }

        return sifIndex switch
        {
            // IJK
            SifIndexThree => sifIndex.FirstIndex / (int)indexCodeDivisor,
            // IJk
            SifIndexTwo => sifIndex.FirstIndex / (int)indexCodeDivisor,
            // Ijk
            SifIndexOne => sifIndex.FirstIndex / (int)indexCodeDivisor,
            _ => 0,
        };
    }
}

public static class SifIndexFactory
{
    /// <summary>
    /// The array length picks the arity, and each long is cast to int. Any other length, including
    /// zero, throws.
    /// </summary>
    public static ISifIndex Create(long[] validIndices)
    {
        switch (validIndices.Length)
        {
            case 1:
                return Create((int)validIndices[0]);
            case 2:
                return Create((int)validIndices[0], (int)validIndices[1]);
            case 3:
                return Create((int)validIndices[0], (int)validIndices[1], (int)validIndices[2]);
            default:
                throw new Exception($"validIndices has invalid size");
        }
    }

    public static ISifIndex Create(int i)
    {
        return new SifIndexOne(i);
    }

    public static ISifIndex Create(int i, int j)
    {
        return new SifIndexTwo(i, j);
    }

    public static ISifIndex Create(int i, int j, int k)
    {
        return new SifIndexThree(i, j, k);
    }

    /// <summary>
    /// Negative values cut off trailing components: (5, 3, -1) gives (5, 3) and (5, -1, 7) gives
    /// (5). A negative i keeps all three values, as in (-1, 2, 3).
    /// </summary>
    public static ISifIndex CreateMinimalType(int i, int j, int k)
    {
        if (i >= 0)
        {
            if (j >= 0)
            {
                if (k >= 0)
                {
                    return Create(i, j, k);
                }
                return Create(i, j);
            }
            return Create(i);
        }
        return new SifIndexThree(i, j, k);
    }
}
