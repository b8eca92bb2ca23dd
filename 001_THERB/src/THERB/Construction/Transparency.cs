/*
 * Glass material that keeps the base thermal rules but fixes both moisture properties at zero: any
 * other value, positive or negative, throws ArgumentOutOfRangeException. The zero defaults set by
 * MaterialBase already meet this rule.
 */
using System;

namespace THERB.Construction
{
    /// <summary>
    /// 窓ガラスの構成素材
    /// </summary>
    public class Transparency : MaterialBase
    {

        public Transparency() : base(Classification.Transparency)
        {
        }

        public override double MoistureConductivity
        {
            get => moistureConductivity;
            set
            {
                // The comparison with 0 is exact, so even a tiny value such as 1e-12 is rejected.
                if (value == 0)
                {
                    moistureConductivity = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Moisture conductivity must be 0.");
                }
            }
        }
        public override double MoistureCapacity
        {
            get => moistureCapacity;
            set
            {
                if (value == 0)
                {
                    moistureCapacity= value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Moisture capacity must be 0.");
                }
            }
        }
    }
}
