using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// When and how users are synchronized from the user sources.
    /// </summary>
    [DataContract]
    public class SynchronizationSettings : SettingBase
    {
        private TimeSpan synchronizationTime;

        [DataMember]
        [Display(Name = "Synchronizacja włączona")]
        public bool Enabled { get; set; }

        [DataMember]
        [Range(1, 365, ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu ({1} - {2} (liczba dni))")]
        [Display(Name = "Odstęp pomiędzy synchronizacjami [dni]")]
        public int SynchronizationIntervalDays { get; set; }

        /// <summary>
        /// Time of day; the XML file keeps it as ticks, as CalendarSettings does with its hours.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [DataMember]
        [Display(Name = "Godzina synchronizacji [gg:mm:ss]")]
        public TimeSpan SynchronizationTime
        {
            get { return synchronizationTime; }
            set { synchronizationTime = value; }
        }

        [System.Xml.Serialization.XmlElement("SynchronizationTime")]
        public long SynchronizationTimeTicks
        {
            get { return synchronizationTime.Ticks; }
            set { synchronizationTime = new TimeSpan(value); }
        }

        [DataMember]
        [Display(Name = "Aktywuj nowych użytkowników")]
        public bool AutoActivateNewUsers { get; set; }

        [DataMember]
        [Display(Name = "Wyłącz niezsynchronizowanych użytkowników")]
        public bool AutoDisableNotSynchronizedUsers { get; set; }
    }
}
