/*
 * Contract for picking a quality level from throughput updates or downgrades, announced via
 * QualityChanged.
 */
using System;

namespace Bravinex.Conferencing.Common.Tools
{
    public interface IQualityChooser
    {
        int Quality { get; set; }

        void DowngradeQuality();

        void Update(double estimatedThroughput);

        event Action<int> QualityChanged;
    }
}
