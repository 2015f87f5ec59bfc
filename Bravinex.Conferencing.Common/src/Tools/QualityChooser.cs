using System;
using System.Collections.Generic;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Picks the video quality to send from the throughput: the index of the range the throughput
    /// falls in. It starts at the highest quality; a downgrade steps down by one, to -1 at most,
    /// which means sending nothing until the next measure.
    /// </summary>
    public class QualityChooser : IQualityChooser
    {
        private readonly FuzzyRanges ranges;
        private int quality;

        public QualityChooser(FuzzyRanges ranges)
        {
            this.ranges = ranges;
            quality = ranges.Count - 1;
        }

        public event Action<int> QualityChanged;

        public int Quality
        {
            get { return quality; }
            set
            {
                var changed = value != quality;
                quality = value;
                if (changed)
                {
                    QualityChanged?.Invoke(value);
                }
            }
        }

        public void DowngradeQuality()
        {
            Quality = Math.Max(-1, Quality - 1);
        }

        public void Update(double estimatedThroughput)
        {
            Quality = ranges.IndexOf(estimatedThroughput);
        }
    }

    /// <summary>
    /// Ranges of a value in rising order; a value belongs to the first range that holds it, and one
    /// above all of them to the last.
    /// </summary>
    public class FuzzyRanges
    {
        private readonly List<Range> ranges = new List<Range>();

        public int Count => ranges.Count;

        public void AddRange(Range range)
        {
            ranges.Add(range);
        }

        public int IndexOf(double value)
        {
            var index = ranges.FindIndex(r => r.Contains(value));
            return index >= 0 ? index : ranges.Count - 1;
        }
    }

    /// <summary>
    /// Values from Min up to, but not including, Max.
    /// </summary>
    public class Range
    {
        public Range(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; private set; }

        public double Max { get; private set; }

        public bool Contains(double value)
        {
            return value >= Min && value < Max;
        }
    }
}
