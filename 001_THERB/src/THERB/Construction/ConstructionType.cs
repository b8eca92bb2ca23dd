/*
 * Represents a non-window construction: surface optical and moisture properties on both faces, a
 * cavity height and the ordered list of layers. The full constructor copies every argument into
 * the inherited ConstructionBase properties. It then asks the inherited isWindowLayers whether the
 * list is window layers; if so it throws ArgumentException and the object is never returned. The
 * parameterless constructor sets nothing and leaves every property at the base class's defaults.
 */
using System;
using System.Collections.Generic;

namespace THERB.Construction
{
    /// <summary>
    /// 壁・床・屋根の構法。
    /// </summary>
    [Serializable]
    public class ConstructionType : ConstructionBase
    {

        /// <summary>
        /// 窓用の構法でないことを確認したうえで、構法により
        /// 表面と裏面の物質を特定して面の熱特性を設定する。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="elementNumber"></param>
        /// <param name="insideSolarAbsorptance"></param>
        /// <param name="insideLongwaveEmissivity"></param>
        /// <param name="outsideSolarAbsorptance"></param>
        /// <param name="outsideLongwaveEmissivity"></param>
        /// <param name="insideMoistureTransferCoefficient"></param>
        /// <param name="outsideMoistureTransferCoefficient"></param>
        /// <param name="layers"></param>
        /// <param name="cavityHeight"></param>
        /// <exception cref="ArgumentException"></exception>
        public ConstructionType(
            string name,
            ElementNumber elementNumber,
            double insideSolarAbsorptance,
            double insideLongwaveEmissivity,
            double outsideSolarAbsorptance,
            double outsideLongwaveEmissivity,
            double insideMoistureTransferCoefficient,
            double outsideMoistureTransferCoefficient,
            List<Layer> layers,
            double cavityHeight)
        {
            Name = name;

            // ElementNumber is stored without checking; ConstructionSet checks it when the
            // construction is placed in a slot.
            ElementNumber = elementNumber;

            InsideSolarAbsorptance = insideSolarAbsorptance;
            InsideLongwaveEmissivity = insideLongwaveEmissivity;
            OutsideSolarAbsorptance = outsideSolarAbsorptance;
            OutsideLongwaveEmissivity = outsideLongwaveEmissivity;

            InsideMoistureTransferCoefficient = insideMoistureTransferCoefficient;
            OutsideMoistureTransferCoefficient = outsideMoistureTransferCoefficient;

            CavityHeight = cavityHeight;

            // The layer check runs after all scalar properties are assigned and before Layers is,
            // so Layers is only written with a list that passed the check.
            if (isWindowLayers(layers))
            {
                throw new ArgumentException(
                    "All materials specified are for windows." +
                    " Please specify wall, floor, or roof materials.");
            }

            Layers= layers;
        }

        /// <summary>
        /// 空のコンストラクタ
        /// </summary>
        public ConstructionType()
        {
            
        }

    }
}
