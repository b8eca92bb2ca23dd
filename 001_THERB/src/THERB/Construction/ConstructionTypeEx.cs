/*
 * Extends a construction with the adjacent room number and the HAM calculation mode from
 * IHAMmodelControl, both null until set. The copy constructor takes every value from an existing
 * ConstructionType, including No and Guid, without rerunning the layer check, and marks the result
 * valid.
 */
using THERB.Room;

namespace THERB.Construction
{
    /// <summary>
    /// 隣室番号とHAM計算の設定を加えた構法
    /// </summary>
    public class ConstructionTypeEx : ConstructionType, IHAMmodelControl
    {
        /// <summary>
        /// 隣接する室の番号
        /// </summary>
        public int? AdjacentRoomNo { get; set; }

        /// <summary>
        /// HAMの計算モード
        /// </summary>
        public bool? HAMCalc { get; set; }

        /// <summary>
        /// 元の構法から作られたかどうか
        /// </summary>
        public readonly bool IsValid = true;

        /// <summary>
        /// 空のコンストラクタ
        /// </summary>
        public ConstructionTypeEx()
        {
            // Only the parameterless constructor clears IsValid, so a false value marks an object
            // that was not built from a ConstructionType.
            IsValid = false;
        }

        /// <summary>
        /// 構法の値を写して作る。
        /// </summary>
        /// <param name="constructionType"></param>
        public ConstructionTypeEx(ConstructionType constructionType)
        {
            // Copying straight into the inherited properties avoids the ConstructionType full
            // constructor, so AdjacentRoomNo and HAMCalc stay null here.
            No = constructionType.No;
            Name = constructionType.Name;

            ElementNumber = constructionType.ElementNumber;

            InsideSolarAbsorptance = constructionType.InsideSolarAbsorptance;
            InsideLongwaveEmissivity = constructionType.InsideLongwaveEmissivity;
            OutsideSolarAbsorptance = constructionType.OutsideSolarAbsorptance;
            OutsideLongwaveEmissivity = constructionType.OutsideLongwaveEmissivity;

            InsideMoistureTransferCoefficient = constructionType.InsideMoistureTransferCoefficient;
            OutsideMoistureTransferCoefficient = constructionType.OutsideMoistureTransferCoefficient;

            Layers = constructionType.Layers;
            CavityHeight = constructionType.CavityHeight;
            Guid = constructionType.Guid;
        }
    }
}
