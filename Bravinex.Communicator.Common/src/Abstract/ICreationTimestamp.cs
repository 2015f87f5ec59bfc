/*
 * Contract for entities with a settable creation time that cannot be null.
 */
using System;

namespace Bravinex.Communicator.Common.Abstract
{
    public interface ICreationTimestamp
    {
        DateTime CreatedOnDate { get; set; }
    }
}
