using System.Text.Json.Serialization;

namespace THERB
{
    /// <summary>
    /// Base class for each entities in THERB
    /// </summary>
    /// <remarks>
    /// Use <see cref="Guid"/> that uniquely identifies the entity to determine whether the entities are equal. <br/>
    /// You can achieve structural equality by implementing the Clone() method and creating structurally equal entities using Clone().
    /// </remarks>
    public abstract class EntityBase
    {
        /// <summary>
        /// Name of the entity
        /// </summary>
        [JsonPropertyOrder(1)]
        public abstract string Name { get; set; }

        /// <summary>
        /// Guid of the entity
        /// </summary>
        [JsonPropertyOrder(0)] public Guid Guid { get; set; }
        
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// <para>
        /// Use Guids that uniquely identify objects to determine whether they are equal
        /// </para>
        /// </summary>
        /// <param name="obj">Guid and type of objects to compare</param>
        /// <returns>false if guid differs or class is different, true if otherwise</returns>
        /// <exception cref="InvalidOperationException">Guid is Empty.</exception>
        public override bool Equals(object obj)
        {
            // Equality is identity by Guid, so an entity whose Guid was never set cannot be
            // compared. Throwing here keeps two unset entities from comparing equal through their
            // shared empty Guid.
            if (Guid == Guid.Empty)
                throw new InvalidOperationException("Guid is Empty.");
            
            // Any EntityBase subtype with the same Guid counts as equal; the runtime type is not
            // compared.
            if (obj is not EntityBase other) return false;
            return Guid == other.Guid;
        }
        
        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // This must stay consistent with Equals. Hashing only the Guid keeps equal entities in
            // the same bucket, and an entity without a Guid throws when used as a HashSet item or
            // dictionary key.
            if (Guid == Guid.Empty)
                throw new InvalidOperationException("Guid is Empty.");
            return Guid.GetHashCode();
        }
    }
}
