using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// The user sources the server synchronizes from, each described by its acquirer parameters.
    /// </summary>
    [DataContract]
    public class DataSourcesSettings : SettingBase
    {
        public DataSourcesSettings()
        {
            AcquirersParameters = new List<AcquirerParameters>();
        }

        [DataMember]
        public List<AcquirerParameters> AcquirersParameters { get; set; }

        /// <summary>
        /// Removes every source with this id; an unknown id changes nothing.
        /// </summary>
        public void RemoveAcquirerParameterById(Guid id)
        {
            AcquirersParameters.RemoveAll(p => p.Id == id);
        }
    }
}
