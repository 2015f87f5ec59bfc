/*
 * Compares two byte arrays element by element.
 */
namespace Bravinex.Communicator.Shared.Tools
{
	public class ArrayTools
	{
		public static bool ByteArraysEqual(byte[] b1, byte[] b2)
		{
			// The same reference, including both being null, counts as equal; after that, a single
			// null means unequal.
			if (b1 == b2)
				return true;
			if (b1 == null || b2 == null)
				return false;
			if (b1.Length != b2.Length)
				return false;
			for (int i = 0; i < b1.Length; i++)
			{
				if (b1[i] != b2[i])
					return false;
			}
			return true;
		}
	}
}
