/*
 * Holds a list of construction objects; the constructor sets it to an empty list, so it starts out
 * non-null.
 */
using System.Collections.Generic;

namespace THERB.DataSet
{
    public class ConstructionDataSet
    {
        public List<THERB.Construction.ConstructionBase> Constructions { get; set; }

        public ConstructionDataSet()
        {
            Constructions = new List<THERB.Construction.ConstructionBase>();
        }

    }
}
