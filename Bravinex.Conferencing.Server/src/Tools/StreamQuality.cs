/*
 * Tracks, for each receiving participant, a desired quality level per producer stream and raises
 * those levels while the receiver's bandwidth budget allows. Update turns spare throughput into a
 * budget, then walks streams from the lowest desired level upward, upgrading each one whose next
 * level costs less than what remains. Streams downgraded too often are held back, since each
 * downgrade records a probe that feeds the downgrade rate.
 */
using Bravinex.Conferencing.Common.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Conferencing.Server.Tools
{
    public class StreamQuality
    {
        public string Id { get; set; }
        /// <summary>
        /// Upgrade and downgrade keep DesiredQuality within 0 to MaxQuality; the property setters
        /// do not check.
        /// </summary>
        public int MaxQuality { get; set; } = 2;
        public int DesiredQuality { get; set; }
        public int CurrentQuality { get; set; }
        public bool IsDesiredQuality { get { return this.CurrentQuality == this.DesiredQuality; } }
        /// <summary>
        /// The factor 60 turns the prober's per-second average into a per-minute rate.
        /// </summary>
        public double DowngradesPerMinute { get { return this.DowngradeProber.AveragePerSecond * 60; } }
        public Prober DowngradeProber { get; set; }
        public Participant Producer { get; private set; }

        public StreamQuality(string id, Participant producer)
        {
            this.DowngradeProber = new Prober(10);
            this.Producer = producer;
            this.Id = id;
        }

        public void UpgradeQuality()
        {
            this.DesiredQuality = Math.Min(DesiredQuality + 1, MaxQuality);
        }

        public void DowngradeQuality()
        {
            if (this.DesiredQuality > 0)
            {
                this.DesiredQuality -= 1;
                // Only real downgrades are probed, feeding DowngradesPerMinute, which blocks
                // upgrades at 2 or more.
                DowngradeProber.AddProbe(1);
            }
        }
    }

    public class ClientsQualities: IEnumerable<StreamQuality>
    {
        public IEnumerable<StreamQuality> Values { get { return this.receivingStreams.Values; } }
        public int DefaultMaxReceivingQuality { get; set; } = 2;

        List<MediaDescriptor> descriptors;
        ConcurrentDictionary<string, StreamQuality> receivingStreams;

        public ClientsQualities()
        {
            this.receivingStreams = new ConcurrentDictionary<string, StreamQuality>();
            this.descriptors = MediaDescriptor.GetDescriptors();
        }

        public StreamQuality For(Participant client)
        {
            StreamQuality stream;
            if (!this.receivingStreams.TryGetValue(client.Id, out stream))
            {
                // Created on first request, keyed by the producer's id, with the cap in force at
                // that moment; later changes to the default do not reach it.
                stream = new StreamQuality(client.Id, client);
                stream.MaxQuality = DefaultMaxReceivingQuality;
                this.receivingStreams.TryAdd(stream.Id, stream);
            }

            return stream;
        }

        public IEnumerable<StreamQuality> GetWithQuality(int qalityLevel)
        {
            return this.receivingStreams.Values.Where(v => v.DesiredQuality == qalityLevel);
        }

        private double GetRemainingBandwith(double throughput, double currentMBs)
        {
            // Keeps 20% headroom: throughput 10 and current 5 leave 8 - 5 = 3 MB spare; the result
            // is negative when usage is above 80%.
            throughput *= 0.8;
            return throughput - currentMBs;
        }

        /// <summary>
        /// Calculates how much budget we can spend on quality changes. 
        /// 
        /// Since the premise of these calculations is at line-speed, we can change 
        /// our target quality immediately and we'll get the additional bandwidth
        /// within a second or two.
        /// 
        /// So, if change our quality we should also immediately add a value to our 
        /// calculcations for tracking whether we have bandwidth available to add
        /// additional quality
        /// </summary>
        private double GetQualityChangeBudget(double throughput, double currentMBs)
        {
            var remaining = GetRemainingBandwith(throughput, currentMBs);
            // Capped at 1.1 times the last descriptor's bandwidth and floored at 0, so an
            // overloaded link gives no budget.
            var max = this.descriptors.Last().RequiredBandwidthMBS * 1.1;
            return remaining.Clamp(0, max);
        }

        public void Update(double throughput, double currentMBs)
        {
            var budget = this.GetQualityChangeBudget(throughput, currentMBs);

            for (int i = 0; i < descriptors.Count; i++)
            {
                // GetWithQuality is filtered when each level is enumerated, so a stream upgraded
                // from level i is seen again at level i+1 and can rise several levels in one call,
                // gaining another zero probe each time.
                foreach(var stream in this.GetWithQuality(i))
                {
                    this.TryUpgradeQuality(stream, ref budget);
                    stream.DowngradeProber.AddProbe(0);
                    // Stops as soon as the budget is spent; with a zero budget only the first
                    // stream visited is tried.
                    if (budget <= 0) return;
                }
            }
        }

        private bool TryUpgradeQuality(StreamQuality stream, ref double remainingBudget)
        {
            if (stream.DowngradesPerMinute < 2)
            {
                var client = stream.Producer;
                var speed = client.Statistics.EstimatedUploadTroughput;
                // The level cannot exceed what the producer itself sends.
                if (stream.DesiredQuality < client.MaxSourceQuality)
                {
                    var currQualityMbs = this.descriptors[stream.DesiredQuality].RequiredBandwidthMBS;
                    var nextQualityMbs = this.descriptors[stream.DesiredQuality + 1].RequiredBandwidthMBS;
                    // With current 0.5 and next 1.5 the cost is 1.0; with budget 3 the stream goes
                    // up and 2 remains, while a cost equal to the budget is refused.
                    var changeCost = nextQualityMbs - currQualityMbs;

                    if (changeCost < remainingBudget)
                    {
                        stream.UpgradeQuality();
                        remainingBudget -= changeCost;
                        return true;
                    }
                }
            }

            return false;
        }

        public IEnumerator<StreamQuality> GetEnumerator()
        {
            return this.receivingStreams.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
