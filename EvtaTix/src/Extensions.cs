using System.Collections.Generic;

/// <summary>
/// Extension functions
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Returns a hash code based on an IEnumerables values and is order is independant.
    /// </summary>
    /// <typeparam name="T">the type in the enumerable</typeparam>
    /// <param name="source">the source enumerable</param>
    /// <returns></returns>
    public static int GetOrderIndependentHashCode<T>(this IEnumerable<T> source)
    {
        int hash = 0;
        foreach (T element in source)
        {
            // XOR ignores order, but equal elements cancel in pairs: {a, a} hashes the same as an
            // empty sequence, which is 0.
            hash = hash ^ EqualityComparer<T>.Default.GetHashCode(element);
        }
        return hash;
    }
}
