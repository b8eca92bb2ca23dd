using THERB.Utils;

namespace THERB.Construction
{
    /// <summary>
    /// Classifications of materials.
    /// </summary>
    public enum Classification
    {
        //NULL
        NULL = 0,
        /// <summary>
        /// Opaque
        /// </summary>
        Opaque = 1,
        /// <summary>
        /// Transparency
        /// </summary>
        Transparency = 2,
        /// <summary>
        /// CavityRegardedAsWall
        /// </summary>
        CavityRegardedAsWall = 3,
        /// <summary>
        /// AirCavity
        /// </summary>
        AirCavity = 4,
        /// <summary>
        /// VentilatedCavity
        /// </summary>
        VentilatedCavity = 5,
        /// <summary>
        /// GlassSealedCavity
        /// </summary>
        GlassSealedCavity = 6,
        /// <summary>
        /// Sheet
        /// </summary>
        Sheet = 7,
        /// <summary>
        /// LowE
        /// </summary>
        LowE = 8,
        /// <summary>
        /// WindowShade
        /// </summary>
        WindowShade = 9,
        /// <summary>
        /// VenetianBlind
        /// </summary>
        VenetianBlind = 10,
        /// <summary>
        /// Others
        /// </summary>
        Others = 11,
    }


    /// <summary>
    /// Category ID of the building component.
    /// </summary>
    public enum ElementNumber
    {
        /// <summary>
        /// There is no member for 0, so default(ElementNumber) matches no slot in ConstructionSet
        /// and every setter there rejects it. Values 1 to 7 line up with SurfaceType, where
        /// Glazing's 6 is Window.
        /// </summary>
        ExteriorWall = 1,
        InteriorWall = 2,
        FloorAndCeiling = 3,
        Roof = 4,
        Ground = 5,
        /// <summary>
        /// This is the only value ConstructionSet.Window accepts for a WindowType.
        /// </summary>
        Glazing = 6,
        InteriorDoor = 7,
    }
}
