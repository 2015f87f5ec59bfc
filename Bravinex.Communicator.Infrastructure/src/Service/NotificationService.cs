/*
 * Plays sound files from the relative Resources\Sounds folder using a new WPF MediaPlayer for each
 * call.
 */
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;
using System.Windows.Media;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class NotificationService : IService, IInitializable, IDisposable
    {
        public void Initialize()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The player is returned so the caller can stop a sound that repeats.
        /// </summary>
        public MediaPlayer PlaySound(string soundName, bool repeat)
        {
            MediaPlayer player = new MediaPlayer();

            int repeatTimes;
            if(repeat)
            {//repeat 5 more times
                var repeatCount = 0;
                repeatTimes = 5;
                // Each time playback ends, the handler rewinds and plays again until repeatCount
                // reaches 5, so a repeating sound plays six times in all.
                player.MediaEnded += delegate (object sender, EventArgs e)
                {
                    if (repeatCount < repeatTimes)
                    {
                        player.Position = TimeSpan.Zero;
                        player.Play();
                        repeatCount++;
                    }               
                };
            }

            // soundName must include the file extension, since it is appended to the folder path
            // as it stands.
            player.Open(new System.Uri("Resources\\Sounds\\" + soundName, System.UriKind.Relative));
            player.Play();
            return player;
        }
    }
}
