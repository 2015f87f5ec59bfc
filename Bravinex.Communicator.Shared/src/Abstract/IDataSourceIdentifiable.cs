using System;
namespace Bravinex.Communicator.Shared.Abstract
{
	/// <summary>
	/// Interface that defines an entity identifiable by its data source
	/// </summary>
	public interface IDataSourceIdentifiable
	{
		/// <summary>
		/// Gets or sets the identifier of a data source.
		/// </summary>
		Guid SourceId{ get; set;}
	}
}
