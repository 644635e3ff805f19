using System;

namespace NordeRex.Core.Shared.DAL
{
    /// <summary>
    /// Enum representing the treatment type
    /// </summary>
    public enum TreatmentType
    {
        /// <summary>
        /// Treatment
        /// </summary>
        Treatment,

        /// <summary>
        /// Termination
        /// </summary>
        Termination
    }
}
