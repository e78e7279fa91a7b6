/*
 * Adds an In extension that tells whether a value equals any of the listed values, using LINQ
 * Contains.
 */
using System;
using System.Linq;

namespace PriraRa.Installer.ViewModels.Base.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool In<T>(this T item,
            params T[] items)
        {
            return items.Contains(item);
        }
    }
}
