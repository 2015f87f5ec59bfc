/*
 * Sets the creation or modification timestamp to the current UTC time on any object implementing
 * the matching interface.
 */
using System;
using Bravinex.Communicator.Shared.Abstract;

namespace Bravinex.Communicator.Shared.Tools
{
	public static class TimeTools
	{
		public static void Stamp(ICreationTimestamp stampable)
		{
			stampable.CreatedOnDate = DateTime.UtcNow;
		}
		public static void Stamp(IModificationTimestamp stampable)
		{
			stampable.UpdatedOnDate = DateTime.UtcNow;
		}
	}
}
