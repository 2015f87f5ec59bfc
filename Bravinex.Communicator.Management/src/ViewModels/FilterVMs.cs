using System;

namespace Bravinex.Communicator.Management.ViewModels
{
    /// <summary>
    /// The users list's filter; the names are those of the list's query string.
    /// </summary>
    public class UserFilterVM
    {
        public string DisplayName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The id of an organizational unit: its users and those of the units beneath it.
        /// </summary>
        public string AdGroup { get; set; }
        /// <summary>
        /// The name of a CommunicatorGroup value.
        /// </summary>
        public string SelectedManagementGroup { get; set; }
        public string SelectedSourceType { get; set; }
        public bool ShowDeleted { get; set; }
        public bool? IsActive { get; set; }
        public Guid? GroupId { get; set; }
        public Guid? OuId { get; set; }
    }

    public class ConversationFilterVM
    {
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string AuthorDisplayName { get; set; }
        public string Text { get; set; }
    }

    public class StatementFilterVM
    {
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string AuthorDisplayName { get; set; }
        public string Text { get; set; }
        public bool? IsImportant { get; set; }
    }

    public class WelcomeMessageFilterVM
    {
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Text { get; set; }
        public bool? IsActive { get; set; }
    }

    public class GroupFilterVM
    {
        public string Name { get; set; }
        public bool? IsEnabled { get; set; }
        public bool? IsCustom { get; set; }
    }

    public class OUFilterVM
    {
        public string Name { get; set; }
        public bool? IsEnabled { get; set; }
        public bool? IsCustom { get; set; }
        public Guid? ParentId { get; set; }
    }
}
