/*
 * Holds the user ids for a channel to be created, given either as a list or as separate ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Shared.Models.DTO
{
	public class ChannelCreateDTO 
	{
		public ChannelCreateDTO(List<Guid> userIds)
		{
			this.UserIds = userIds;
		}
		public ChannelCreateDTO(params Guid[] userIds)
		{
			this.UserIds = userIds.ToList ();
		}
		public List<Guid> UserIds 
		{
			get;set;
		}
	}
}
