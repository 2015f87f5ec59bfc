using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Conferencing.Client;
using Bravinex.Conferencing.Client.Tools.Images;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Conferences
{
    /// <summary>
    /// A remote participant of a conference as one tile: the user, whether video and sound come
    /// from them, their sound level and the picture. ConferenceVM2's refresh timer copies the
    /// level and the newest frame from the model into Peak and Source.
    /// </summary>
    public class ParticipantVM2 : BindableBase
    {
        /// <summary>
        /// The conference client's participant; its frame is read under its FrameLock.
        /// </summary>
        public RemoteParticipant model;

        private bool videoEnabled;
        private bool audioEnabled;
        private bool isSelected;
        private float peak;
        private double peakOpacity;

        public ParticipantVM2(RemoteParticipant model, ExtendedUser user)
        {
            this.model = model;
            User = UserFactory.Instance.Create(user);
            Source = new WritableSource();
        }

        public string Id => model.Id;

        public UserVM User { get; private set; }

        public WritableSource Source { get; private set; }

        /// <summary>
        /// The id of the frame shown in Source.
        /// </summary>
        public int CurrentFrameId { get; set; }

        public bool VideoEnabled
        {
            get => videoEnabled;
            set => SetProperty(ref videoEnabled, value);
        }

        public bool AudioEnabled
        {
            get => audioEnabled;
            set => SetProperty(ref audioEnabled, value);
        }

        /// <summary>
        /// The participant shown large.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// The sound level, from 0 to 1.
        /// </summary>
        public float Peak
        {
            get => peak;
            set => SetProperty(ref peak, value);
        }

        public double PeakOpacity
        {
            get => peakOpacity;
            set => SetProperty(ref peakOpacity, value);
        }
    }
}
