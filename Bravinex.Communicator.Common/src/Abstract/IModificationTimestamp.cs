/*
 * Contract for a settable update time, nullable so it can be left unset.
 */
using System;

namespace Bravinex.Communicator.Common.Abstract
{
    public interface IModificationTimestamp
    {
        DateTime? UpdatedOnDate { get; set; }
    }
}
