/*
 * Updates a shared int to a new maximum or minimum with compare-and-swap loops instead of locks.
 */
using System.Threading;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public static class SyncronizationHelpers
{
    /// <summary>
    /// The loop retries until newMax is no greater than the current value or the swap succeeds. The
    /// returned value is read again, so it can already include another thread's update.
    /// </summary>
    public static int NonLockingThreadSafeMax(ref int valueToUpdate, int newMax)
    {
        int tempMax;
        do
        {
            tempMax = Volatile.Read(ref valueToUpdate);
        } while (newMax > tempMax
                 && Interlocked.CompareExchange(ref valueToUpdate, newMax, tempMax) != tempMax);

        return valueToUpdate;
    }

    /// <summary>
    /// Mirrors the maximum helper with the comparison reversed.
    /// </summary>
    public static int NonLockingThreadSafeMin(ref int valueToUpdate, int newMin)
    {
        int tempMax;
        do
        {
            tempMax = Volatile.Read(ref valueToUpdate);
        } while (newMin < tempMax
                 && Interlocked.CompareExchange(ref valueToUpdate, newMin, tempMax) != tempMax);

        return valueToUpdate;
    }
}
