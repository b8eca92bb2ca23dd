namespace THERB.Room
{
    /// <summary>
    /// Declares the same HAMCalc member as IHAMmodelControl, which ConstructionTypeEx implements
    /// instead.
    /// </summary>
    public interface IHAMCalculationMode
    {
        /// <summary>
        /// HAMの計算モード
        /// </summary>
        bool? HAMCalc { get; set; }
    }

    public interface IHAMmodelControl
    {
        /// <summary>
        /// nullはHAMの計算サイクルにおいて計算対象とならない。
        /// falseは線形モデルによって計算が行われる。
        /// trueは非線形モデルによって計算が行われる。
        /// </summary>
        bool? HAMCalc { get; set; }
    }
}
