/*
 * Wraps an optional construction type in an extended construction that also carries an adjacent
 * room number and a HAM calculation flag. All three inputs are optional, and any input left unset
 * becomes null. If no construction is connected, the output is a default extended object;
 * otherwise it is built from the incoming construction after two checks on its element number.
 */
using Grasshopper.Kernel;
using System;
using THERB.Construction;

namespace THERB_UI.Construction
{
    public class ConstructionTypeExComponent : GH_Component
    {
        public ConstructionTypeExComponent() : base("Construction Type Ex", "C.Tyep", "Define construction type", "THERB", "Construction") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction type", "C", "Construction type", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Adjacent room no.", "R", "Adjacent room no.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("HAM Calculation", "M", "Toggles the calculation process for the HAM, enabling or disabling its computation.", GH_ParamAccess.item);

            //make adjacent room no. optional and HAMCalc optional
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction type", "C", "Construction type", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            ConstructionBase construction = null;
            // The return value is ignored because the input is optional; construction stays null
            // when nothing is connected.
            DA.GetData(0, ref construction);

            int? adjacentRoomNo = null;
            // A missing value is kept as null, so an unset room number or flag stays
            // distinguishable from 0 or false.
            if (!DA.GetData(1, ref adjacentRoomNo)) { adjacentRoomNo = null; }

            bool? hamCalc = null;
            if (!DA.GetData(2, ref hamCalc)) { hamCalc = null; }


            // With no construction the null-conditional comparison yields false, so neither check
            // fires and a room number may be given without any construction.
            if (construction?.ElementNumber == ElementNumber.Glazing)
            {
                var message = @"WindowType has been input; please input ConstructionType.";
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                return;
            }
            else if (adjacentRoomNo != null && construction != null && construction.ElementNumber != ElementNumber.InteriorWall)
            {
                var message = @"Adjacent Room No. can be specified ONLY for Interior Wall.";
                message += "\nPlease specify it with an interior wall.";
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                return;
            }

            // The null case builds a default object; otherwise the construction is cast to
            // ConstructionType and handed to the constructor taking that type.
            ConstructionTypeEx constructionEx =
                construction == null
                    ? new ConstructionTypeEx()
                    : new ConstructionTypeEx((ConstructionType)construction);

            constructionEx.AdjacentRoomNo = adjacentRoomNo;
            constructionEx.HAMCalc = hamCalc;
            DA.SetData(0, constructionEx);
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ConstructionTypeEx_24px;

        public override Guid ComponentGuid => new Guid("F8CDFE7A-F970-4DCB-84B4-775C03BFF907");
    }
}
