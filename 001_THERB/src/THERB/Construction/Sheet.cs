/*
 * Sheet material that overrides conductivity, specific heat and specific weight so each accepts
 * zero as well as positive values, throwing ArgumentOutOfRangeException only for negatives.
 * Moisture properties keep the base non-negative rule, and the base Cavity setter refuses any
 * non-null cavity for a Sheet.
 */
using System;

namespace THERB.Construction
{
    public class Sheet : MaterialBase
    {
        public Sheet() : base(Classification.Sheet)
        {
        }
        public override double Conductivity
        {
            get => conductivity;
            set
            {
                // Zero passes here, which matches the zero the MaterialBase constructor stores, so
                // a new Sheet's defaults are all values the setter accepts.
                if (value >= 0)
                {
                    conductivity = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(),
                        $"Conductivity must be greater than or equal to 0.");
                }
            }
        }
        public override double SpecificHeat
        {
            get => specificHeat;
            set
            {
                if (value >= 0)
                {
                    specificHeat = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Specific heat must be greater than or equal to 0.");
                }
            }
        }
        public override double SpecificWeight
        {
            get => specificWeight;
            set
            {
                if (value >= 0)
                {
                    specificWeight = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Specific weight must be greater than or equal to 0.");
                }
            }
        }
    }
}
