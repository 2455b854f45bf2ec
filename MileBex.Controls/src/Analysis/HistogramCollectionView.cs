using System;
using System.Collections;
using System.Collections.Generic;

namespace MileBex.Controls.Analysis
{
    /// <summary>
    /// Groups the items into bins of Granularity width by their mapped X and counts each bin.
    /// Enumerates the bins as (lower edge, count), lowest first; Refresh regroups them.
    /// </summary>
    public class HistogramCollectionView<T> : IEnumerable<KeyValuePair<double, int>>
    {
        private readonly List<T> _items;
        private Func<T, double> _xMapping;
        private SortedDictionary<double, int> _bins = new SortedDictionary<double, int>();

        public HistogramCollectionView(List<T> items)
        {
            _items = items;
        }

        /// <summary>
        /// Bin width; a bin holds the X from its lower edge (a whole multiple of it) up to the
        /// next. A width that is not a positive finite number gives each distinct X its own bin.
        /// </summary>
        public double Granularity { get; set; }

        public void SetXMapping(Func<T, double> xMapping)
        {
            _xMapping = xMapping;
        }

        public void Refresh()
        {
            var bins = new SortedDictionary<double, int>();
            bool binned = Granularity > 0 && !double.IsPositiveInfinity(Granularity);
            foreach (T item in _items)
            {
                double x = _xMapping(item);
                double edge = binned ? Math.Floor(Math.Round(x / Granularity, 9)) * Granularity : x;
                int count;
                bins.TryGetValue(edge, out count);
                bins[edge] = count + 1;
            }
            _bins = bins;
        }

        public IEnumerator<KeyValuePair<double, int>> GetEnumerator()
        {
            return _bins.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
