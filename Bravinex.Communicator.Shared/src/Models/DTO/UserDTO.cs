/*
 * Describes a user through profile fields, optional manager and organizational-unit links, an
 * account image and group ids. It also implements the shared id, name, source and timestamp
 * contracts, so TimeTools.Stamp can set its dates and ConcurrentList can key it by its Guid Id.
 */
using System;
using System.Collections.Generic;
using Bravinex.Communicator.Shared.Abstract;

namespace Bravinex.Communicator.Shared.Models.DTO
{
	/// <summary>
	/// The summary class of User.
	/// </summary>
	public class UserDTO : IIdentifiable<Guid>, ICreationTimestamp, IModificationTimestamp, INamed, IDataSourceIdentifiable
	{

		/// <summary>
		/// Every new instance gets a fresh random Guid as Id, so code that maps an existing user
		/// must overwrite it.
		/// </summary>
		public UserDTO ()
		{
			this.Id = Guid.NewGuid ();
		}

		/// <summary>
		/// True whenever AccountImage is not null, including when it is an empty array.
		/// </summary>
		public bool HasAccountImage
		{
			get { 
				return (AccountImage != null);
			}
		}

		#region IIdentifiable implementation

		public Guid Id {
			get;
			set;
		}

		#endregion


		#region INamed implementation

		public string Name {
			get;
			set;
		}

		#endregion

		public string DisplayName {
			get;
			set;
		}

		public string Title {
			get;
			set;
		}

		public string Phone {
			get;
			set;
		}

		public string EMail {
			get;
			set;
		}

		public string Description {
			get;
			set;
		}

		public string Office {
			get;
			set;
		}

		public string WebPage {
			get;
			set;
		}

		public string StatusText {
			get;
			set;
		}

		public Guid? ManagerId {
			get;
			set;
		}

		public Guid? OrganizationalUnitId {
			get;
			set;
		}

		public byte[] AccountImage {
			get;
			set;
		}

		public List<string> UserGroupsIds {
			get;
			set;
		}


		#region IDataSourceIdentifiable implementation

		public Guid SourceId {
			get;
			set;
		}

		#endregion
		#region ICreationTimestamp implementation

		public DateTime CreatedOnDate {
			get;
			set;
		}

		#endregion

		#region IModificationTimestamp implementation

		public DateTime? UpdatedOnDate {
			get;
			set;
		}

		#endregion
	}
}
