/*
 * A Layer pairs an optional material with a division count and a thickness, and validates both
 * numbers against the material's classification at the moment they are set. Because the checks
 * read Material when Division or Thickness is assigned, Material should be set first; changing
 * Material afterwards does not recheck values already stored. Without a material, the layer
 * accepts any non-negative division and thickness. LayerFactory only creates empty layers, with
 * Material null, Division 0 and Thickness 0.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using THERB.Startup;

namespace THERB.Construction
{
    /// <summary>
    /// 材料・構法の層を管理するクラス
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Layer))]
    [JsonDerivedType(typeof(Layer), "layer")]
    public class Layer
    {

        /// <summary>
        /// 層に使用する材料
        /// </summary>
        public MaterialBase? Material { get; set; }

        /// <summary>
        /// 材料を持たない層を作る
        /// </summary>
        public Layer()
        {
            Material = null;
        }


        /// <summary>
        /// 分撃する方向
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public int? Division
        {
            get
            {
                return division;
            }
            set
            {
                // A null Division value is rejected on every path: lifted comparisons such as null
                // >= 1 and null == 0 are false, so the setter throws ArgumentOutOfRangeException.
                if (this.Material != null)
                {
                    switch (Material.Classification)
                    {
                        // Solid wall-type layers need at least one division; for example 3 is
                        // stored, while 0 throws.
                        case Classification.Opaque:
                        case Classification.CavityRegardedAsWall:
                            //0の分割はwallとして認識されないので禁止
                            if (value >= 1)
                            {
                                division = value;
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException
                                    (value.ToString(),
                                    $"Division must be greater than " +
                                    $"1 or equal to 1.");
                            }
                            break;
                        // Cavity layers accept only 0 or 1 here; 2 throws.
                        case Classification.AirCavity:
                        case Classification.VentilatedCavity:
                            //0の分割はairCavityとして認識されないので禁止
                            if ((value == 0) || (value == 1))
                            {
                                division = value;
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException
                                    (value.ToString(),
                                    $"Division must be 1 or 2.");
                            }
                            break;
                        // Glass and sealed glass cavities accept exactly 1.
                        case Classification.Transparency:
                        case Classification.GlassSealedCavity:
                            if (value == 1)
                            {
                                division = value;
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException
                                    (value.ToString(),
                                    $"Division must be 1.");
                            }
                            break;
                        // Thin window-side layers accept only 0; 1 throws.
                        case Classification.Sheet:
                        case Classification.LowE:
                        case Classification.WindowShade:
                        case Classification.VenetianBlind:
                            if (value == 0)
                            {
                                division = value;
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException
                                    (value.ToString(),
                                    $"Division must be 0.");
                            }
                            break;
                        // Others accepts any non-negative count.
                        case Classification.Others:
                            if (value >= 0)
                            {
                                division = value;
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException
                                    (value.ToString(),
                                    $"Division must be greater than " +
                                    $"or equal to zero.");
                            }
                            break;
                        // Reached for Classification.NULL or any unnamed value, which throws
                        // NotImplementedException rather than ArgumentOutOfRangeException.
                        default:
                            throw new NotImplementedException(
                                $"Undefined Material.(Classification : " +
                                $"{Material.Classification})");
                    }
                }
                else if (value >= 0)
                {
                    //材料が定義されていない場合は気層として扱う。
                    //値は0か1。
                    division = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(),
                        $"Division must be greater than 0.");
                }
            }
        }
        /// <summary>
        /// Starts at 0 without any check, so a fresh layer holds a Division that an Opaque or
        /// Transparency material would not accept from the setter.
        /// </summary>
        private int? division = 0;




        /// <summary>
        /// 層の厚み
        /// </summary>
        public double Thickness
        {
            get => thickness;
            /// <summary>
            /// エラー処理が多い。
            /// </summary>
            /// <param name="value"></param>
            /// <exception cref="ArgumentOutOfRangeException"></exception>
            set
            {
                // Two checks run in turn: first the classification rule from
                // IsValidThicknessForMaterial, then value >= 0. For example, 0.0 for an Opaque
                // material fails the first check with the "Invalid Thickness" message, 0.0 for a
                // Sheet passes both, and -0.01 with no material fails only the second.
                if (Material == null || 
                    IsValidThicknessForMaterial(value, Material.Classification))
                {
                    if (value >= 0)
                    {
                        thickness = value;
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(value.ToString(), $"Thickness must be greater than 0.");
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Invalid Thickness for the given Material.");
                }
            }
        }




        /// <summary>
        /// 指定された寸法と材料分類に対応する寸法が、それぞれ指定された条件を満たしていることを確認する。
        /// </summary>
        /// <param name="thickness">寸法(Thickness) double</param>
        /// <param name="classification">材料分類の列挙型</param>
        /// <returns>対応して正しければ<code>true</code>を返す</returns>
        /// <exception cref="ArgumentException"></exception>
        private bool IsValidThicknessForMaterial(double thickness, Classification classification)
        {
            // Layers that hold bulk matter or air must have positive thickness, while sheets,
            // coatings, shades, blinds and Others may be zero thick. Classification.NULL or an
            // unnamed value throws ArgumentException, which propagates out of the Thickness
            // setter.
            switch (classification)
            {
                case Classification.Opaque:
                case Classification.Transparency:
                case Classification.CavityRegardedAsWall:
                case Classification.AirCavity:
                case Classification.VentilatedCavity:
                case Classification.GlassSealedCavity:
                    return thickness > 0;
                case Classification.Sheet:
                case Classification.LowE:
                case Classification.WindowShade:
                case Classification.VenetianBlind:
                case Classification.Others:
                    return thickness >= 0;
                default:
                    throw new ArgumentException($"Unknown material classification: {classification}");
            }
        }
        /// <summary>
        /// Defaults to 0, which IsValidThicknessForMaterial rejects for bulk classifications, so an
        /// untouched layer can hold a thickness the setter would refuse.
        /// </summary>
        private double thickness;

    }



    /// <summary>
    /// 材料の層を作るファクトリークラス
    /// </summary>
    public class LayerFactory
    {
        /// <summary>
        /// ファクトリークラスのコンストラクタ
        /// </summary>
        public LayerFactory() { }
        /// <summary>
        /// 新しいレイヤーを作成します。
        /// </summary>
        /// <returns>作成された新しいLayerオブジェクト</returns>
        public Layer CreateLayer()
        {
            // Each call returns a separate empty layer; the factory holds no state.
            return new Layer();
        }
    }
}
