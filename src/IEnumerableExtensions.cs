/*
 * Sequence helpers: a random reordering built from per-item random sort keys, an emptiness test,
 * and comma-separated joining through each item's ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;

static class IEnumerableExtensions
{
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> target)
    {
        // OrderBy is deferred, so each enumeration draws fresh keys and yields a new order.
        return target.OrderBy<T, int>(RandomOrderKey);
    }

    public static bool IsEmpty<T>(this IEnumerable<T> source)
    {
        return !source.Any();
    }

    public static string JoinToString<T>(this IEnumerable<T> source)
    {
        return string.Join(", ", source.Select<T, string>(ItemToString).ToArray());
    }

    static int RandomOrderKey<T>(T item)
    {
        // Range(0, int.MaxValue) gives a wide spread of keys, so ties are rare.
        return XRandom.Range(0, int.MaxValue);
    }

    static string ItemToString<T>(T item)
    {
        // A null reference item throws here.
        return item.ToString();
    }
}
