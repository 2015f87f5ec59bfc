/*
 * Pre-generates random byte arrays of sizes 0, step, 2×step and so on below maxSize, then returns
 * a stored array near a requested size instead of allocating one.
 */
using ByteSizeLib;
using Bravinex.Conferencing.Common.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Conferencing.Server.Factory
{
    public class FakeBufferFactory
    {
        int maxSize;
        int step;
        Random random;
        List<byte[]> fakeBuffers;

        public FakeBufferFactory(int maxSize, int step)
        {
            this.maxSize = maxSize;
            this.step = step;

            this.fakeBuffers = new List<byte[]>();
            this.random = new Random();

            for (var i = 0; i < maxSize; i += step)
            {
                this.fakeBuffers.Add(CreateFakeBuffer(i));
            }
        }

        public byte[] GetBestBuffer(ByteSize desiredSize)
        {
            // Division rounds down to an index: with step 1024, a 3000-byte request gives index 2,
            // the 2048-byte array; the clamp sends larger requests to the biggest array.
            var searchSize = ((int)(desiredSize.Bytes) / step);
            searchSize = searchSize.Clamp(0, fakeBuffers.Count - 1);
            return fakeBuffers.ElementAt(searchSize);
        }

        private byte[] CreateFakeBuffer(int size)
        {
            var buffer = new byte[size];
            random.NextBytes(buffer);
            return buffer;
        }
    }
}
