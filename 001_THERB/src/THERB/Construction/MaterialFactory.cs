/*
 * Creates an empty material of the subclass that matches a Classification, so callers holding only
 * the enum get the right concrete type with zero property values.
 */
using THERB.Construction;
using THERB.Utils;

namespace THERB.Construction
{
    /// <summary>
    /// 材料を作るファクトリークラス
    /// </summary>
    public class MaterialFactory
    {
        /// <summary>
        /// ファクトリークラスのコンストラクタ
        /// </summary>
        public MaterialFactory() { }
        /// <summary>
        /// 指定された分類を使用する新しい材料を作成します。
        /// </summary>
        /// <param name="classification">新しく作る材料の分類</param>
        /// <returns>作成された新しい材料オブジェクト</returns>
        /// <exception cref="NotImplementedException"></exception>
        public MaterialBase CreateMaterial(Classification classification)
        {
            // Each of the eleven named material classifications maps to its own subclass, whose
            // constructor sets the same Classification back on the object.
            switch (classification)
            {
                case Classification.Opaque:
                    return new Opaque();
                case Classification.Transparency:
                    return new Transparency();
                case Classification.CavityRegardedAsWall:
                    return new CavityRegardedAsWall();
                case Classification.AirCavity:
                    return new AirCavity();
                case Classification.VentilatedCavity:
                    return new VentilatedCavity();
                case Classification.GlassSealedCavity:
                    return new GlassSealedCavity();
                case Classification.Sheet:
                    return new Sheet();
                case Classification.LowE:
                    return new LowE();
                case Classification.WindowShade:
                    return new WindowShade();
                case Classification.VenetianBlind:
                    return new VenetianBlind();
                case Classification.Others:
                    return new Others();

                default:
                    // Reached for Classification.NULL or a cast integer outside the enum; for
                    // example, (Classification)42 gives the message text "42 = 42", because
                    // ToString of an unnamed value is its number.
                    string enumAsString = classification.ToString();
                    throw new NotImplementedException(
                        $"Undefined Material.(Classification : {enumAsString} = {classification})");
            }
        }
    }
}
