/*
 * Decides which construction type two coincident surfaces should share for a given element number.
 * It prefers a type already assigned to either surface and rejects two different ones.
 */
using System;
using THERB.Room;
using THERB.Construction;


namespace THERB_UI.Room
{
    //Roomsから各surfaceオブジェクトを走査していき、
    //surfaceが共有する面同士をassignする
    internal class ConstructionTypeAssignmentFactory
    {
        public ConstructionTypeAssignmentFactory()
        {
        }

        /// <summary>
        /// Returns surfA's type when its element matches; if B also matches with a different type,
        /// it throws. Otherwise it returns B's type when A has none and B matches, and null in all
        /// other cases. Example: A unset and B InteriorWall with elementNo InteriorWall returns B's
        /// type, while A set to another element returns null whatever B holds.
        /// </summary>
        internal ConstructionType EvaluateConstructionType(BuildingSurface surfA, BuildingSurface surfB, ElementNumber elementNo)
        {
            //surfAにconstructionTypeがあったとき、surfBにconstructionTypeがなかったとき
            if (surfA.ConstructionType != null)
            {
                if(surfA.ConstructionType.ElementNumber == elementNo)
                {
                    if (surfB.ConstructionType?.ElementNumber == elementNo)
                    {
                        if (surfA.ConstructionType == surfB.ConstructionType)
                        {
                            return surfA.ConstructionType;
                        }
                        else
                        {
                            //assignされているマテリアルが異なっていたらエラー
                            throw new Exception("Error: The construction types of the two walls are different.");
                        }
                    }
                    else
                    {
                        return surfA.ConstructionType;
                    }
                    
                }
            }
            else if (surfB.ConstructionType != null)
            {
                if (surfB.ConstructionType.ElementNumber == elementNo)
                {
                    return surfB.ConstructionType;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }





    }

}
