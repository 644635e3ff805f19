/*
 * Orders sequences lexicographically. Elements are compared pairwise with the element comparer,
 * and the first unequal pair decides. A sequence that runs out first sorts before a longer one
 * that starts with the same elements. For example, [1,2] against [1,3] is negative at the second
 * pair, and [1,2] against [1,2,0] gives -1.
 */
using System.Collections.Generic;

namespace NordeRex.Core.Shared
{
    public class EnumerableComparer<T> : IComparer<IEnumerable<T>>
    {
        private IComparer<T> comp;
        public EnumerableComparer()
        {
            comp = Comparer<T>.Default;
        }
        public EnumerableComparer(IComparer<T> comparer)
        {
            comp = comparer;
        }
        public int Compare(IEnumerable<T> x, IEnumerable<T> y)
        {
            // Both enumerators are disposed on every return path; a null x or y throws here before
            // any element is compared.
            using (var ix = x.GetEnumerator())
            using (var iy = y.GetEnumerator())
                while (true)
                {
                    bool mx = ix.MoveNext(),
                         my = iy.MoveNext();
                    // Both sequences ended together with all pairs equal, so they count as equal;
                    // two empty sequences also land here.
                    if (!(mx || my)) return 0;
                    if (!mx) return -1;
                    if (!my) return 1;
                    int cmp = comp.Compare(ix.Current, iy.Current);
                    if (cmp == 0) continue;
                    return cmp;
                }
        }
    }
}
