using System;

namespace Bravinex.Communicator.Shared.Abstract
{
	/// <summary>
	/// Interface that defines creation timestamp
	/// </summary>
	public interface ICreationTimestamp
	{
		/// <summary>
		/// Gets or sets the created on date.
		/// </summary>
		DateTime CreatedOnDate{ get; set;}
	}	
}
