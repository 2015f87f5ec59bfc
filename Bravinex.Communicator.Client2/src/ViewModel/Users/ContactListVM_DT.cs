/*
 * Design-time version of the contact list: it skips all base setup by passing nulls and fills
 * Filterable from users serialized in a local XML file.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.MVVM;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class ContactListVM_DT : ContactListVM
    {
        public ContactListVM_DT() : base(null, null, null, null, null, null)
        {
            // The known-types array lets the serializer read LocalUser and DomainUser entries
            // stored as User.
            var serializer = new XMLSerializer<List<User>>(@"C:\users.xml", new System.Type[] { typeof(LocalUser), typeof(DomainUser) });
            var data = serializer.Load();
            var users = data.ConvertAll(u => ExtendedUser.Convert(u, null, null));
            var observable = new ObservableCollection<ExtendedUser>(users);
            var model = new ObservableViewModelCollection<UserVM, ExtendedUser>(observable, mapper2, false);
            Filterable = new FilterableUsers(model, "CustomGroup");
        }

        /// <summary>
        /// Field initializers run before the base constructor call, so mapper2 is already set when
        /// the constructor body uses it.
        /// </summary>
        private System.Func<ExtendedUser, UserVM> mapper2 = u => new UserVM(u, null, null, null);
    }
}
