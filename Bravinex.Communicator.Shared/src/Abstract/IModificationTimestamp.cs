using System;
namespace Bravinex.Communicator.Shared.Abstract
{
	/// <summary>
	/// Interface that defines modification timestamp
	/// </summary>
	public interface IModificationTimestamp
	{
		/// <summary>
		/// Indicates when was entity modified for the last time
		/// </summary>
		DateTime? UpdatedOnDate{ get; set;}
	}	
}
