/*
 * Maps an int into a Guid and back: the int's four bytes fill the start of an otherwise zero Guid,
 * and GuidToInt reads those same four bytes back.
 */
using System;

namespace Bravinex.Communicator.Server
{
    //Guid Helper function to convert int to guid
    public static class GuidHelper
    {
        public static Guid? IntToGuid(int? value)
        {
            if (!value.HasValue) return null;
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(value.Value).CopyTo(bytes, 0);
            return new Guid(bytes);
        }

        public static int GuidToInt(Guid value)
        {
            return BitConverter.ToInt32(value.ToByteArray(), 0);
        }
    }
}
