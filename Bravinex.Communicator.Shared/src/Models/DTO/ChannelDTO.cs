/*
 * Plain data shape of a channel: numeric id, author, member user ids, creation time and an
 * optional last-update time.
 */
using System;
using System.Collections.Generic;

namespace Bravinex.Communicator.Shared.Models.DTO
{
	public class ChannelDTO 
	{
		public int Id 
		{
			get;set;
		}
		public Guid AuthorId
		{
			get;set;
		}
		public List<Guid> ChannelUserIds
		{
			get;set;
		}
		public DateTime CreatedOnDate
		{
			get;set;
		}
		public DateTime? UpdatedOnDate
		{
			get;set;
		}
	}
}
