/*
 * Maps each SurfaceOrientation to its opposite for the seven listed values, pairing north with
 * south, east with west and upward with downward.
 */
namespace THERB.Room
{
    public class SurfaceOrientationHelper
    {
        private static readonly Dictionary<SurfaceOrientation, SurfaceOrientation> OppositeOrientationMap = new Dictionary<SurfaceOrientation, SurfaceOrientation>
        {
            { SurfaceOrientation.South, SurfaceOrientation.North },
            { SurfaceOrientation.North, SurfaceOrientation.South },
            { SurfaceOrientation.West, SurfaceOrientation.East },
            { SurfaceOrientation.East, SurfaceOrientation.West },
            { SurfaceOrientation.Downward, SurfaceOrientation.Upward },
            { SurfaceOrientation.Upward, SurfaceOrientation.Downward },
            { SurfaceOrientation.Sloped, SurfaceOrientation.Sloped },
        };


        /// <summary>
        /// Sloped maps to itself, and a value absent from the map makes this throw
        /// ArgumentException.
        /// </summary>
        public static SurfaceOrientation GetOppositeOrientation(SurfaceOrientation orientation)
        {
            if (OppositeOrientationMap.ContainsKey(orientation))
            {
                return OppositeOrientationMap[orientation];
            }

            throw new ArgumentException("The opposite direction for the specified orientation is not defined.");
        }
    }
}
