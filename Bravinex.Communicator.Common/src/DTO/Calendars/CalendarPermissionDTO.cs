using Bravinex.Communicator.Common.DBEntities;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Calendars
{
    /// <summary>
    /// What one user may see of a calendar.
    /// </summary>
    [DataContract]
    public class CalendarPermissionDTO
    {
        public CalendarPermissionDTO()
        {
        }

        public CalendarPermissionDTO(EFCalendarPermission permission)
        {
            Id = permission.Id;
            CalendarId = permission.CalendarId;
            UserId = permission.UserId;
            Permission = permission.Permission;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public CalendarPermissionType Permission { get; set; }
    }
}
