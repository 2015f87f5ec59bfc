namespace Bravinex.Communicator.Shared.Abstract
{
	/// <summary>
	/// Interface for named entity
	/// </summary>
	public interface INamed
	{
		/// <summary>
		/// Gets or sets name
		/// </summary>
		string Name{ get; set; }
	}
}
