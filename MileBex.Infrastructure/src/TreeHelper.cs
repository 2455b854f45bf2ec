/*
 * Walks up the logical tree from a starting element and returns the first element, the start
 * included, that satisfies the predicate, or null once the root is passed.
 */
using System;
using System.Windows;

namespace MileBex.Infrastructure
{
    public static class TreeHelper
    {
        public static DependencyObject FindAncestor(DependencyObject dependencyObject, Func<DependencyObject, bool> predicate)
        {
            if (predicate(dependencyObject))
                return dependencyObject;
            else
            {
                DependencyObject parent = System.Windows.LogicalTreeHelper.GetParent(dependencyObject);
                if (parent != null)
                    return FindAncestor(parent, predicate);
            }

            return null;
        }
    }
}
