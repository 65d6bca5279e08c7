/*
 * Checks that ChunkBy splits a collection into consecutive pages of a fixed size, keeping order
 * and a shorter last page, and that it returns null for size zero.
 */
using System.Collections.ObjectModel;
using System.Linq;
using LabelsMaker.Models;
using Xunit;

namespace LabelsMaker.Tests
{
    public class ExtentionMethodsTests
    {
        [Fact]
        public void ChunkBySplitsLabelsIntoPagesInOrder()
        {
            var labels = new ObservableCollection<int>(Enumerable.Range(1, 7));

            var pages = labels.ChunkBy(3);

            Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7 } }, pages.Select(p => p.ToArray()));
            Assert.Null(labels.ChunkBy(0));
        }
    }
}
