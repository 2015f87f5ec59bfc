/*
 * Abstract base for sources that load and save lists of T; subclasses supply LoadData and
 * SaveData, and the parameter constructor copies the active flag, instance name and Id.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    using System;
    using System.Collections.Generic;

    using Bravinex.Communicator.Common.DTO;

    public abstract class DataAcquirer<T>
    {
        public DataAcquirer()
        {
        }

        /// <summary>
        /// Id is get-only, so this constructor is the only place it is set; a null parameters
        /// argument throws here.
        /// </summary>
        public DataAcquirer(AcquirerParameters parameters)
        {
            IsActive = parameters.IsActive;
            InstanceName = parameters.InstanceName;
            Id = parameters.Id;
        }

        /// <summary>
        /// Pozwala zdefiniować czy zostało dodane ograniczenie które pozwala tylko na jedno dodanie do innej klasy
        /// </summary>
        protected bool AllowMultiple { get; set; }

        protected string AcquirerName { get; set; }

        public bool IsActive { get; set; }

        public string InstanceName { get; set; }

        public Guid Id { get; }

        public abstract List<T> LoadData(int? limit = null);

        public abstract bool SaveData(List<T> list);
    }
}
