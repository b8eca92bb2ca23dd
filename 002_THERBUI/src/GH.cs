/*
 * A hidden sample Grasshopper component that multiplies Brep volumes by a number the user supplies
 * as text, giving either one summed result or one result per Brep. SolveInstance reads its three
 * inputs in index order and stops with no output if any read fails. AddedToDocument runs when the
 * component is placed. It creates a GH_ValueList beside the text input, fills it with five
 * name/value pairs, adds it to the document and connects it as that input's source. The value
 * string of whichever item is selected then reaches SolveInstance as the factor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using THERB.DataSet;

namespace THERB_UI
{
    /// <summary>
    /// SAMPLE用
    /// </summary>
    public class DropDownTest : GH_Component
    {
        /// <summary>
        /// ドロップダウンリストの作り方
        /// 
        /// ●Valine list（ドロップダウンのリスト）
        /// 　複数のリストの値の組を、index番号と関連させて値として出力させることができる。
        /// ▲Value List
        /// 　https://developer.rhino3d.com/samples/rhinocommon/grasshopper-value-list/
        /// ▲Value ListのIndexを取得するには
        /// 　https://discourse.mcneel.com/t/how-do-i-get-the-index-of-a-value-list-grasshopper-plugin-using-rhinocommon/97668/5
        /// 
        /// GH.csのAddedToDocument()を参照
        /// clearListItems:falseの設定でドロップダウンして、.csファイルで値を再セットすると自身の変更が反映される。
        /// FrmTestで実装している内容と同一。ただし、Valine listに登録するデータの有無、kJ/kg or kcal/kg の切り替えができない。
        /// </summary>
        public DropDownTest()
          : base("DropDownTest", "DropDownTest",
              "リストを表示する",
              "THERB", "xDev Tools")
        {
        }



        /// <summary>
        /// The input indices 0–2 are the positions that SolveInstance and AddedToDocument read by,
        /// so reordering these calls means updating both methods.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "the model to calculate", GH_ParamAccess.list);    // 0
            pManager.AddTextParameter("Material", "M", "select a value list to M to get a list of precious gems OR connect your own denisty value", GH_ParamAccess.item); // 1
            pManager.AddBooleanParameter("Total", "T", "total weight if true, else single weight", GH_ParamAccess.item, true); // 2
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Weight in carats", "W", "gem weight in carat in the selected gem type", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each GetData call returns false when its input has no usable data; returning early
            // leaves the output empty instead of computing with defaults.
            List<Brep> breps = new List<Brep>();
            // If the retrieval fails, we need to abort    
            if (!DA.GetDataList(0, breps))
                return;

            var materialValue = "";
            if (!DA.GetData(1, ref materialValue))
                return;

            // The parameter is registered with a default of true, so this read normally succeeds
            // even when nothing is connected.
            bool weightTotal = true;
            if (!DA.GetData(2, ref weightTotal))
                return;

            double totalVolume = 0.0; // single item list


            if (weightTotal)
            {
                foreach (Brep brep in breps)
                {
                    totalVolume += brep.GetVolume();
                }
                // The summed volume is divided by 1000 once, before the factor is applied.
                // Example: two Breps of 500 and 1500 give 2000 / 1000 = 2, and with "3.05" the
                // result is 6.1.
                totalVolume = totalVolume / 1000; // cubic meters

                // The result is rounded to 4 decimals and wrapped in a one-element array, so both
                // branches write a list to output 0.
                double[] total_weight = { Math.Round(totalVolume * Convert.ToDouble(materialValue), 4) };
                DA.SetDataList(0, total_weight);
            }
            else
            {
                List<double> indiviadual_weights = new List<double>();
                for (int i = 0; i < breps.Count; i++)
                {
                    // This is the same formula as the total branch, applied to each Brep without
                    // summing, so the output has one entry per input Brep in input order. Example:
                    // 500 / 1000 * 4.33 = 2.165.
                    indiviadual_weights.Add(Math.Round(breps[i].GetVolume() / 1000 * Convert.ToDouble(materialValue), 4));
                }
                DA.SetDataList(0, indiviadual_weights);
            }
        }

        /// <summary>
        /// Addを押したときに動く
        /// </summary>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // The base implementation runs first so the component is fully registered before
            // objects are added around it.
            base.AddedToDocument(document);

            //【Material Parameterに、ValueListをソースとして追加する】
            int[] param_List = { 1 };
            // Only index 1, the Material input, is given a value list; listing more indices would
            // wire more text inputs the same way.
            foreach (var i in param_List)
            {
                var param = Params.Input[i] as Param_String;
                // A cast failure means the input is not a string parameter, so nothing is wired.
                if (param == null)
                    return;
                // An input that already has a connection or an internalised value keeps it, and no
                // second value list is created.
                if (param.SourceCount > 0 || param.PersistentDataCount > 0)
                    return;
                // The layout is refreshed so the input's pivot is current before it is used to
                // place the new list.
                Attributes.PerformLayout();
                var componentPivot = param.Attributes.Pivot;
                // The list is placed 250 units left of and 10 units above the input's pivot.
                var x = (int)componentPivot.X - 250;
                var y = (int)componentPivot.Y - 10;
                //「ValueListオブジェクト」を作成する。
                var valueList = new GH_ValueList();
                // CreateAttributes must run before Pivot is set, because the new object has no
                // attributes until then.
                valueList.CreateAttributes();
                valueList.Attributes.Pivot = new PointF(x, y);
                valueList.Attributes.ExpireLayout();
                // The default items of a new GH_ValueList are cleared so only the five pairs below
                // appear.
                valueList.ListItems.Clear();


                // リストの名はGH側から変更できないことに注意
                List<GH_ValueListItem> VL = new List<GH_ValueListItem>() {
                    new GH_ValueListItem("Actinolite", "3.05"),
                     new GH_ValueListItem("Uvarovite","3.465"),
                    new GH_ValueListItem("Vanadium ", "3.74"),
                     new GH_ValueListItem("Williamsite","2.57"),
                    new GH_ValueListItem("Zircon", "4.33")
                };

                // The list must be added to the document before AddSource, so the source the input
                // refers to lives in the same document.
                valueList.ListItems.AddRange(VL);
                document.AddObject(valueList, false, int.MaxValue);//②addData
                param.AddSource(valueList);//③追加
            }
        }

        /// <summary>
        /// Writes the table to fileName as indented JSON, with enum members written as their names,
        /// replacing any existing file content.
        /// </summary>
        private static async Task SerializeConstructionTable(ConstructionDataSet constructionTable, string fileName)
        {
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Converters = { new JsonStringEnumConverter() }  // これで文字列変換が有効になる
            };
            var jsonString = JsonSerializer.Serialize(constructionTable, options);
            File.WriteAllText(fileName, jsonString);
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.cube_78954_24px;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("ADA74E74-1AFF-4761-A42F-CDC987CEEFAD"); }
        }

        /// <summary>
        /// Combining hidden with obscure keeps this sample off the component tabs.
        /// </summary>
        public override GH_Exposure Exposure => (GH_Exposure.hidden | GH_Exposure.obscure);
    }

}
