using Rhino.Geometry;
using THERB.Construction;

namespace THERB.Room
{
    public abstract class OpaqueSurface : SurfaceBase, IHAMmodelControl
    {
        /// <summary>
        /// コンストラクタ (No.は外部から設定するかInitializeで設定)
        /// </summary>
        /// <param name="face">小面</param>
        public OpaqueSurface(BrepFace face) : base(face)
        {
        }

        /// <summary>
        /// 構法タイプ
        /// </summary>
        public ConstructionType ConstructionType { get; set; }

        /// <summary>
        /// HAM計算の有無
        /// </summary>
        public bool? HAMCalc { get; set; } = null;

    }

}
