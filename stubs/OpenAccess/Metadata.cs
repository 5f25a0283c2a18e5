// Stand-in for the Telerik OpenAccess ORM runtime (Telerik.OpenAccess.Metadata): only the members that
// Utils.PersistentTypeToEntitySetName compiles against. It is not the vendor's code.
using System.Collections.Generic;

namespace Telerik.OpenAccess.Metadata
{
    /// <summary>
    /// The metadata of a domain model.
    /// </summary>
    public class MetadataContainer
    {
        /// <summary>
        /// Gets the persistent types of the model.
        /// </summary>
        public IList<MetaPersistentType> PersistentTypes { get; } = new List<MetaPersistentType>();
    }

    /// <summary>
    /// The metadata of a persistent type.
    /// </summary>
    public class MetaPersistentType
    {
        /// <summary>
        /// Gets or sets the full name of the type.
        /// </summary>
        public string FullName { get; set; }
    }
}
