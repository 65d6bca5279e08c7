/*
 * Adds list chunking and conversion between WPF units and millimetres.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace LabelsMaker.Models
{
    static class ExtentionMethods
    {
        public static ObservableCollection<ObservableCollection<T>> ChunkBy<T>(this ObservableCollection<T> source, int chunkSize)
        {
            // Produces consecutive chunks of chunkSize items, the last one possibly shorter: five
            // items with size 2 give [0,1], [2,3], [4]. A non-positive size yields null, and an
            // empty source yields an empty outer collection.
            if (chunkSize <= 0)
            {
                return null;
            }

            return new ObservableCollection<ObservableCollection<T>>(
                          source.Select((x, i) => new { index = i, item = x })
                          .GroupBy(x => x.index / chunkSize)
                          .Select(g => new ObservableCollection<T>(g.Select(x => x.item))));
        }

        public static double UnitsToMM(this double unit)
        {
            // One unit is 1/96 inch, or 25.4/96 mm, so 96 units give 25.4 mm.
            return unit * 0.26458333333333334;
        }

        public static double MMToUnits(this double unit)
        {
            return unit / 0.26458333333333334;
        }
    }
}
