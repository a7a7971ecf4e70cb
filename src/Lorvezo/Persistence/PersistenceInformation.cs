using System;

namespace Lorvezo.Persistence
{
    /// <summary>
    /// Base of the information a PersistenceInformationContainer keeps on disk.
    /// </summary>
    [Serializable]
    public class PersistenceInformation
    {
    }
}
