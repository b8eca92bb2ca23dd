/*
 * Describes a window build-up with the same surface and cavity properties as a wall construction,
 * but with window-specific layer rules. The full constructor assigns the scalar properties, then
 * requires the inherited isWindowLayers to accept the list and the first and last layer materials
 * to be Transparency or LowE; either failure throws ArgumentException. ElementNumber is not
 * checked here, although ConstructionSet only accepts Glazing.
 */
using System;
using System.Collections.Generic;

namespace THERB.Construction
{
    /// <summary>
    /// 窓の種類。
    /// </summary>
    [Serializable]
    public class WindowType : ConstructionBase
    {


        public WindowType(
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

            ElementNumber = elementNumber;

            InsideSolarAbsorptance = insideSolarAbsorptance;
            InsideLongwaveEmissivity = insideLongwaveEmissivity;
            OutsideSolarAbsorptance = outsideSolarAbsorptance;
            OutsideLongwaveEmissivity = outsideLongwaveEmissivity;

            InsideMoistureTransferCoefficient = insideMoistureTransferCoefficient;
            OutsideMoistureTransferCoefficient = outsideMoistureTransferCoefficient;

            CavityHeight = cavityHeight;

            //窓関連の材料であることを確認
            if (isWindowLayers(layers))
            {
                //最初と最後の材料がガラスもしくは遮熱膜であることを確認
                if ((layers[0].Material is Transparency || layers[0].Material is LowE) &&
                   (layers[layers.Count - 1].Material is Transparency || layers[layers.Count - 1].Material is LowE))
                {
                    Layers = layers;
                }
                else
                {
                    throw new ArgumentException(
                        "Material other than glass or Low-e is " +
                        "specified for the surface of the window.");
                }
            }
            else
            {
                throw new ArgumentException(
                    "The material specified for the window is inappropriate. " +
                    "All materials should be specified by the window material.");
            }
        }

        public WindowType() { }

    }
}
