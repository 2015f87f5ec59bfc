/*
 * Defines a probe packet padded with random bytes and a reply that reports a time for a given
 * SequenceId. Each probe gets a fresh Guid, while its padding is a static buffer shared by
 * reference across instances rather than copied.
 */
using Bravinex.Conferencing.Common.Tools;
using ProtoBuf;
using System;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    public class ProbePacket : DataPacket
    {
        public static byte[] probe;

        static ProbePacket()
        {
            probe = new byte[1350];
            new Random().NextBytes(probe);
        }

        public ProbePacket()
        {
            SequenceId = Guid.NewGuid();
            Data = probe;
        }

        /// <summary>
        /// Replaces the shared static buffer, so every later ProbePacket() also sends this size;
        /// for example, new ProbePacket(500) makes later default probes 500 bytes instead of 1350.
        /// </summary>
        public ProbePacket(int size)
        {
            SequenceId = Guid.NewGuid();
            var rng = new Random();
            probe = new byte[size];
            rng.NextBytes(probe);
            Data = probe;
        }

        [ProtoMember(1)]
        public Guid SequenceId { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }
    }

    [ProtoContract]
    public class ProbeResponsePacket : DataPacket
    {
        public ProbeResponsePacket() { }
        public ProbeResponsePacket(string authorId, double time, Guid sequenceId)
        {
            AuthorId = authorId;
            Time = time;
            SequenceId = sequenceId;
        }

        [ProtoMember(1)]
        public string AuthorId { get; set; }

        [ProtoMember(2)]
        public double Time { get; set; }

        [ProtoMember(3)]
        public Guid SequenceId { get; set; }
    }
}
