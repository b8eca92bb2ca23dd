/*
 * Splits an incoming Building into one output per room, growing, shrinking and renaming its own
 * outputs to match the building's rooms. Output changes are never made inside SolveInstance: they
 * are scheduled for after the current solution, and the component is then expired so a second pass
 * fills the outputs. When the Building input loses its last wire, an ObjectChanged handler
 * schedules a callback that removes every output through VariableParameterMaintenance. Outputs are
 * ordered by room number and named by each room's display name.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using THERB.Room;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

namespace THERB_UI.Room
{
    public class DeconstructBuildingComponent : GH_Component, IGH_VariableParameterComponent
    {
        // 新規登場グローバル変数: 建物クラスのインスタンス
        private Building building = null;
        /// <summary>
        /// Set to a clone of the last building whose rooms were written to the outputs, and reset
        /// to null when the input wire is removed.
        /// </summary>
        private Building? previousBuilding = null;

        public DeconstructBuildingComponent()
          : base("Deconstruct Building", "DBLDG",
              "Deconstruct Building into Rooms",
              "THERB", "Building")
        { }

        protected override Bitmap Icon => Properties.Resources.Deconstruct_Building_24x24;

        public override Guid ComponentGuid => new Guid("BDC10E39-4FF9-482E-8F2D-AF8BA6510341");

        /// <summary>
        /// コンポーネントの表示状態を指定します。   
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building", "B", "Building to be deconstructed into Rooms.", GH_ParamAccess.item);
            pManager[0].Optional = false;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // 出力は動的に追加・削除されるため、ここでは何も追加しません。
        }

        // 入力が接続されているかを判定するヘルパーメソッド
        public bool IsInputConnected(int inputIndex)
        {
            if (inputIndex < 0 || inputIndex >= Params.Input.Count)
                return false;

            // True only when at least one wire feeds the input; an out-of-range index counts as
            // unconnected.
            return Params.Input[inputIndex].Sources.Count > 0;
        }

        // ObjectChanged イベントハンドラ
        private void Param_ObjectChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            // Without an active document there is nowhere to schedule the callback, so the event
            // is ignored.
            if (Grasshopper.Instances.ActiveCanvas.Document == null)
                return;

            if (e.Type == GH_ObjectEventType.Sources)
            {
                var param = sender as IGH_Param;
                // Only a Sources change that leaves the parameter with no wires matters here;
                // adding a wire is handled by the normal solution.
                if (param != null && param.Sources.Count == 0)
                {
                    // 入力パラメータが切斷された場合のみ出力をクリア
                    if (Params.Input.IndexOf(param) == 0 && !IsInputConnected(0))
                    {
                        previousBuilding = null;
                        // The callback runs after the current solution; because input 0 is now
                        // unconnected, VariableParameterMaintenance removes all outputs.
                        Grasshopper.Instances.ActiveCanvas.Document.ScheduleSolution(0, CallBack);
                    }
                }
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            this.building = null;
            // 入力パラメータから Building クラスのインスタンスを取得
            if (!DA.GetData(0, ref building))
            {
                this.building = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                return;
            }

            // The rest of the method works on the result of Clone rather than on the object held
            // by the upstream component.
            building = building?.Clone();

            // A null here means Clone returned null, or the input is unconnected even though
            // GetData reported success.
            if (!IsInputConnected(0) || building == null)
            {
                if (Params.Output.Count > 0)
                {
                    var doc = Instances.ActiveCanvas?.Document;
                    // Scheduling CallBack only removes outputs if input 0 is really unconnected;
                    // otherwise it just expires the component again.
                    doc?.ScheduleSolution(0, CallBack);
                }

                if (building == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                }
                return;
            }

            if (building.Rooms == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building has no rooms.");
                return;
            }
            // Rooms プロパティから部屋リストを取得（ゲッターのみのプロパティなので直接操作は不可）
            var rooms = building.Rooms.OrderBy(r => r.No).ToList();

            // 希望する出力名リストを生成
            List<string> desiredNames = rooms.Select(r => r.GetDisplayName()).ToList();

            // 名前の数が異なる場合は変数出力を更新
            bool needsUpdate = Params.Output.Count != desiredNames.Count;

            // The counts are equal here, so Zip compares every pair, and a single renamed room is
            // enough to force a rebuild.
            if (!needsUpdate)
            {
                // 各出力名が期待する名前と一致するかをチェック
                var currentNames = Params.Output.Select(p => p.Name).ToList();
                needsUpdate = currentNames.Zip(desiredNames, (a, b) => a != b).Any(differs => differs);
            }

            if (needsUpdate)
            {
                // (改善) minor_v0.3.0 Revitのように，出力に変更がある場合のみ再計算を行う
                var doc = Instances.ActiveCanvas?.Document;
                // Outputs are rebuilt in a scheduled callback rather than during this solution.
                // ExpireSolution then runs SolveInstance again, and with the names now matching,
                // that pass reaches the SetData loop.
                doc?.ScheduleSolution(0, (doc) =>
                {
                    UpdateOutputs(desiredNames);
                    Params.OnParametersChanged();
                    this.ExpireSolution(true);
                });

                // Writing data now would target outputs that do not yet match the room list.
                return; // ここで一旦処理を終了し、再実行を待つ
            }

            // 各部屋のデータをそれぞれの出力にセット
            for (int i = 0; i < rooms.Count; i++)
            {
                // Output i receives the i-th room of the sorted list, matching the name
                // UpdateOutputs gave it.
                DA.SetData(i, rooms[i]);
            }

            // 正常に取得できたら building を保存
            previousBuilding = building?.Clone();
        }

        /// <summary>
        /// コンポーネント再描画用のコールバックメソッド
        /// </summary>
        /// <param name="gH_Document"> </param>
        public void CallBack(GH_Document gH_Document)
        {
            // Removes all outputs only when input 0 has no wire; with a wire the outputs are left
            // as they are.
            VariableParameterMaintenance();  // 必要に応じて出力を更新
            Params.OnParametersChanged();    // パラメータ変更を通知
            this.ExpireSolution(true);       // 再計算を促す
        }

        /// <summary>
        /// 出力パラメータの数を変更します
        /// </summary>
        /// <param name="names"> name labels </param>
        private void UpdateOutputs(List<string> names)
        {
            // Existing outputs are reused and renamed so that wires on them survive. Only the
            // surplus is added or removed.
            int currentCount = Params.Output.Count;
            int desiredCount = names.Count;

            // まず、共通の数の出力を更新
            int commonCount = Math.Min(currentCount, desiredCount);
            for (int i = 0; i < commonCount; i++)
            {
                var output = Params.Output[i];
                output.Name = names[i];
                output.NickName = names[i];
                output.Description = names[i];
            }

            // 出力が不足している場合は追加
            for (int i = currentCount; i < desiredCount; i++)
            {
                // Each new output is a generic item parameter that holds one Room.
                var newParam = new Param_GenericObject
                {
                    Name = names[i],
                    NickName = names[i],
                    Description = names[i],
                    Access = GH_ParamAccess.item,
                    Optional = true
                };
                Params.RegisterOutputParam(newParam);
            }

            // 出力が過剰な場合は削除
            for (int i = currentCount - 1; i >= desiredCount; i--)
            {
                var param = Params.Output[i];
                param.Sources.Clear(); // 接続をクリアしてから削除
                Params.UnregisterOutputParameter(param);
            }
        }

        /// <summary>
        /// 全ての出力パラメータを削除します
        /// </summary>
        private void RemoveAllOutputs()
        {
            // 出力パラメータの削除
            var originalOutputs = new List<IGH_Param>();
            // The outputs are copied to a separate list first, because unregistering a parameter
            // changes Params.Output while it is being walked.
            for (int i = 0; i < Params.Output.Count; i++)
            {
                originalOutputs.Add(Params.Output[i]);
            }

            foreach (var param in originalOutputs)
            {
                param.Sources.Clear(); // 接続をクリアしてから削除
                Params.UnregisterOutputParameter(param);
            }
        }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            // 入力パラメータに ObjectChanged イベントハンドラを登録
            Params.Input[0].ObjectChanged += new IGH_DocumentObject.ObjectChangedEventHandler(Param_ObjectChanged);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Returning false on both sides keeps users from inserting parameters through the
            // zoomable interface; outputs change only through UpdateOutputs.
            return false; // 入力に関する可変部品は不使用
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false; // 入力に関する可変部品は不使用
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // 出力に関する可変部品は、UpdateOutputs にて動的に生成するため，
            // 汎用の Param_GenericObject を返しておく
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true; // 入力に関する可変部品は不使用
        }

        // 入力が未接続の場合は全ての出力を削除する
        public void VariableParameterMaintenance()
        {
            if (!IsInputConnected(0))
            {
                RemoveAllOutputs();
            }
        }
    }
}
