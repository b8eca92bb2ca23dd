/*
 * Turns Rhino room, window, interior-door and shading geometry into a Building, then fills in its
 * simulation conditions. CreateBuilding calls CreateBuildingFromGeometries to build rooms from
 * Breps or Extrusions, attach windows and interior doors, and name surfaces. It then appends a
 * Shading for each shading geometry. SetBuildingCondition is run on that result: it defaults room
 * capacities, merges coincident surfaces of different rooms into one shared interior wall or
 * floor/ceiling, spreads the building's HAM setting and assigns construction types from a
 * ConstructionSet. The merging step must run before the construction step, because it sets the
 * SurfaceType that picks the construction and disables the duplicate surfaces.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using THERB.Construction;
using Rhino.Geometry;
using THERB.Room;

namespace THERB_UI.Room
{
    /// <summary>
    /// Static helpers only; there is no instance state, and all data flows through the Building
    /// passed in.
    /// </summary>
    public class BuildingFactory_v2
    {

        /// <summary>
        /// Changes the given building in place and returns the same instance. The order of steps
        /// matters. Merging sets SurfaceType and Enabled and reconciles HAMCalc on shared surfaces.
        /// The building's HAM setting then fills only values that are still null.
        /// SetConstructionTypes reads all of these. Conflicting HAM settings, doors or construction
        /// types between coincident surfaces throw InvalidOperationException; an unsupported
        /// surface type or orientation throws Exception.
        /// </summary>
        public static Building SetBuildingCondition(Building building, ConstructionSet constructionSet, IGH_Component component)
        {
            // A room's own capacity wins; otherwise the building value is used; otherwise a fixed
            // default. Only null values are replaced, so a second call keeps the first result.
            foreach (THERB.Room.Room room in building.Rooms)
            {
                if (room.ThermalCapacity == null)
                {
                    if (building.ThermalCapacity != null)
                    {
                        room.ThermalCapacity = building.ThermalCapacity;
                    }
                    else
                    {
                        room.ThermalCapacity = 18.800;
                    }
                }
            }

            // The same three-level fallback as thermal capacity, applied to humidity capacity.
            foreach (THERB.Room.Room room in building.Rooms)
            {
                if (room.HumidityCapacity == null)
                {
                    if (building.HumidityCapacity != null)
                    {
                        room.HumidityCapacity = building.HumidityCapacity;
                    }
                    else
                    {
                        room.HumidityCapacity = 16.7;
                    }
                }
            }
            // Runs before the building's HAM setting is spread, so coincident surfaces are
            // compared on their own HAMCalc values and not on values filled in from the building.
            CompareRoomsAndGenerateInteriorWalls(component, building);

            //HamCalculationの条件を設定する
            if (building.HAMCalculation != null)
            {
                // Applies only when the building has a HAM setting, and a surface that already has
                // a value keeps it. When the building setting is null, HAMCalc can instead come
                // from a ConstructionTypeEx in SetSurfaceExCondition.
                foreach (THERB.Room.Room room in building.Rooms)
                {                    
                    // Disabled surfaces are walked here too, so they also receive the building
                    // value.
                    foreach (BuildingSurface surf in room.GetAllWallsAsList())
                    {
                        if (surf.HAMCalc == null)
                        {
                            surf.HAMCalc = building.HAMCalculation;
                        }

                        // A door inherits its host surface's HAMCalc. At this point that value is
                        // non-null, because the building value was just applied to any surface
                        // that had none.
                        if (surf.HasInteriorDoor)
                        {
                            foreach(InteriorDoorSurface interiorDoor in surf.InteriorDoors)
                            {
                                if (interiorDoor.HAMCalc == null)
                                {
                                    interiorDoor.HAMCalc = surf.HAMCalc;
                                }

                            }
                        }
                    }
                }
            }


            // Runs last because it depends on the SurfaceType and Enabled values set by the
            // merging step.
            SetConstructionTypes(constructionSet, building);
            return building;
        }

        #region StaticMethod

        /// <summary>
        /// For each enabled surface, picks the ConstructionSet member that matches its SurfaceType,
        /// assigns it only if the surface has none, and applies the ConstructionTypeEx extras.
        /// Windows and interior doors on the surface get the set's Window and InteriorDoor types
        /// when theirs are unset. Disabled surfaces, the dropped halves of shared pairs, are left
        /// untouched.
        /// </summary>
        private static void SetConstructionTypes(ConstructionSet constructionSet, Building building)
        {
            foreach (THERB.Room.Room room in building.Rooms)
            {
                foreach (BuildingSurface surf in room.GetAllWallsAsList())
                {
                    if (surf.Enabled)
                    {
                        ConstructionType newConstructionType = null;
                        // Any SurfaceType outside these five aborts the whole run with an
                        // exception.
                        switch (surf.SurfaceType)
                        {
                            case THERB.Room.SurfaceType.ExteriorWall:
                                newConstructionType = constructionSet.ExteriorWall;
                                break;
                            case THERB.Room.SurfaceType.InteriorWall:
                                newConstructionType = constructionSet.InteriorWall;
                                break;
                            case THERB.Room.SurfaceType.FloorAndCeiling:
                                newConstructionType = constructionSet.FloorAndCeiling;
                                break;
                            case THERB.Room.SurfaceType.Roof:
                                newConstructionType = constructionSet.Roof;
                                break;
                            case THERB.Room.SurfaceType.Ground:
                                newConstructionType = constructionSet.Ground;
                                break;
                            default:
                                throw new Exception("SurfaceType is not supported.");
                        }
                        // A construction type already on the surface is kept; the set only fills
                        // gaps.
                        if (surf.ConstructionType == null)
                        {
                            surf.ConstructionType = newConstructionType;
                        }
                        // Passes the set's type, not the surface's own. Extra conditions therefore
                        // come from the ConstructionSet even when the surface keeps a manually
                        // assigned type.
                        SetSurfaceExCondition(surf, newConstructionType);
                        if (surf is BuildingSurface)
                        {
                            foreach (WindowSurface win in surf.Windows)
                            {
                                if (win.WindowType == null)
                                {
                                    win.WindowType = constructionSet.Window;
                                }
                            }
                            // Doors get the set's InteriorDoor type whatever construction the host
                            // surface has.
                            foreach (InteriorDoorSurface doorSurf in surf.InteriorDoors)
                            {
                                if (doorSurf.ConstructionType == null)
                                {
                                    doorSurf.ConstructionType = constructionSet.InteriorDoor;
                                }
                                SetSurfaceExCondition(doorSurf, constructionSet.InteriorDoor);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the extra fields of a ConstructionTypeEx; any other ConstructionType, or null,
        /// makes this a no-op. An interior wall takes AdjacentRoomNo only if it has none, and any
        /// other surface type rejects an AdjacentRoomNo on the construction. HAMCalc is filled only
        /// when still null, so it never overrides a value from the building or from merging.
        /// </summary>
        private static void SetSurfaceExCondition(BuildingSurface surf, ConstructionType ctype)
        {
            if (ctype is ConstructionTypeEx)
            {
                ConstructionTypeEx cTypeEx = (ConstructionTypeEx)ctype;
                if (surf.SurfaceType == THERB.Room.SurfaceType.InteriorWall)
                {
                    if (surf.AdjacentRoomNo == null)
                    {
                        surf.AdjacentRoomNo = cTypeEx.AdjacentRoomNo;

                    }
                }
                else
                {
                    // Example: an ExteriorWall surface given a ConstructionTypeEx with
                    // AdjacentRoomNo 3 throws here, while an InteriorWall with the same type would
                    // simply take 3.
                    if (cTypeEx.AdjacentRoomNo != null)
                    {
                        throw new InvalidOperationException("An adjacent room number is specified on a wall other than the interior wall.");

                    }
                }
                if (surf.HAMCalc == null)
                {
                    surf.HAMCalc = cTypeEx.HAMCalc;
                }
            }
        }



        /// <summary>
        /// Door overload: only HAMCalc is taken from a ConstructionTypeEx, with no adjacent-room
        /// handling.
        /// </summary>
        private static void SetSurfaceExCondition(InteriorDoorSurface surf, ConstructionType ctype)
        {
            if (ctype is ConstructionTypeEx)
            {
                ConstructionTypeEx cTypeEx = (ConstructionTypeEx)ctype;
                if (surf.HAMCalc == null)
                {
                    surf.HAMCalc = cTypeEx.HAMCalc;
                }
            }
        }

        /// <summary>
        /// Compares every enabled surface of each room with every enabled surface of every other
        /// room. When two have the same shape, one is kept as the shared surface and the other is
        /// disabled. Each kept surface is recorded with its owner and the neighbouring room and
        /// registered in the neighbour after the search. Disabled surfaces are removed from all
        /// rooms at the end.
        /// </summary>
        private static void CompareRoomsAndGenerateInteriorWalls(IGH_Component component, Building building)
        {
            //部屋番号を昇順に自動で振る。
            building.NumberingRooms();

            //本メソッド内でストレージとして利用するインスタンス----------------------------------------
            List<(THERB.Room.Room, BuildingSurface, THERB.Room.Room)> resultList = new List<(THERB.Room.Room, BuildingSurface, THERB.Room.Room)>();
            ConstructionTypeAssignmentFactory constructionTypeAssignmentFactory = new ConstructionTypeAssignmentFactory();
            //----------------------------------------------------------------------------------------

            //インスタンスの器と、全建物インスタンスからそれぞれのルームのインスタンスと外壁インスタンスを取得-------------
            foreach (THERB.Room.Room roomA in building.Rooms)
            {
                // Each pair of rooms is visited twice, as (A,B) and (B,A). The second visit adds
                // nothing new, because one surface of every matched pair is already disabled and
                // skipped by the Enabled checks.
                foreach (THERB.Room.Room roomB in building.Rooms)
                {
                    //roomAとroomBが別の部屋であるならば続行
                    if (roomA != roomB)
                    {
                        //roomAとroomBの持つ外壁全てをforeachで回す変数がこんがらないように-----
                        foreach (BuildingSurface surfA in roomA.GetAllWallsAsList())
                        {
                            // Disabled surfaces, including those disabled earlier in this same
                            // loop, are never matched again.
                            if (surfA.Enabled)
                            {
                                foreach (BuildingSurface surfB in roomB.GetAllWallsAsList())
                                {
                                    if (surfB.Enabled)
                                    {
                                        // Same shape is the only test for adjacency; component
                                        // type and construction are checked only after a match.
                                        if (surfA.IsSameShape(surfB))
                                        {
                                            //建物を表現するインスタンスから、部屋のインスタンスを参照、名前を取得を取得--------------------------
                                            string roomNameA = roomA.Name;//部屋の名前を取得
                                            string roomNameB = roomB.Name;
                                            // "NULL" replaces a missing construction type so the
                                            // diagnostic message can still be built.
                                            string constructionNameA = surfA.ConstructionType?.Name ?? "NULL";
                                            string constructionNameB = surfB.ConstructionType?.Name ?? "NULL";
                                            string messageStringCase = $"Room No.{roomA.No} {roomNameA}, surface:{surfA.LocalName}, Construction Type: {constructionNameA}\n";
                                            messageStringCase += $"Room No.{roomB.No} {roomNameB}, surface:{surfB.LocalName}, Construction Type: {constructionNameB}";
                                            //-------------------------------------------------------------------------------
                                            //hamCalcが異なるRoomがとなりだったら 落す。
                                            bool? hamCalc;
                                            // Merges the HAM setting of the two surfaces. Equal
                                            // values, including both null, are kept; a single
                                            // non-null value is copied to the other side; two
                                            // different non-null values throw. Example: A true and
                                            // B null gives both true, while A true and B false
                                            // throws.
                                            hamCalc = null;
                                            if (surfA.HAMCalc == surfB.HAMCalc)
                                            {
                                                hamCalc = surfA.HAMCalc;

                                            }
                                            else if (surfA.HAMCalc != null)
                                            {
                                                if (surfB.HAMCalc == null)
                                                {
                                                    hamCalc = surfA.HAMCalc;
                                                }
                                                else
                                                {
                                                    throw new InvalidOperationException($"The conditions for the HAM calculation for Room {roomA.No} {surfA.LocalName},{surfA.HAMCalc} and Room {roomB.No} {surfB.LocalName}, {surfB.HAMCalc} are conflicting.");
                                                }
                                            }
                                            else if (surfA.HAMCalc == null)
                                            {
                                                if (surfB.HAMCalc != null)
                                                {
                                                    hamCalc = surfB.HAMCalc;
                                                }
                                                else
                                                {
                                                    throw new InvalidOperationException($"The conditions for the HAM calculation for Room {roomA.No} {surfA.LocalName},{surfA.HAMCalc} and Room {roomB.No} {surfB.LocalName}, {surfB.HAMCalc} are conflicting.");
                                                }
                                            }

                                            // Both surfaces end with the same value, so the kept
                                            // surface and the disabled one agree.
                                            surfA.HAMCalc = hamCalc;
                                            surfB.HAMCalc = hamCalc;

                                            //サーフェスにWindowが設定されていたら警告を出して窓を削除する
                                            if (surfA.HasWindow || surfB.HasWindow)
                                            {
                                                // Windows are cleared on both sides whenever either
                                                // side has one, and the component shows a warning
                                                // that names both surfaces.
                                                surfA.Windows.Clear();
                                                surfB.Windows.Clear();
                                                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Either Surface has windows, but they are ignored.\n" + messageStringCase);
                                            }

                                            // Only surfA's component type is inspected. Walls
                                            // follow the door rules below, roofs and floors follow
                                            // the FloorAndCeiling rules, and anything else throws.
                                            if (surfA.BuildingComponentType == BuildingComponentType.Wall)
                                            {
                                                // At most one side may carry interior doors. That
                                                // side is the one kept, so its doors stay on the
                                                // shared surface.
                                                if (surfA.HasInteriorDoor && surfB.HasInteriorDoor)
                                                {
                                                    throw new InvalidOperationException("Conflicting interior doors. Both BuildingSurfaces have interior doors. Delete one of the interior doors.\n" + messageStringCase);
                                                }
                                                else if (surfA.HasInteriorDoor && !surfB.HasInteriorDoor)
                                                {
                                                    // A surface that carries a door and has a manual
                                                    // construction must use the InteriorWall element.
                                                    if (surfA.ConstructionType != null)
                                                    {
                                                        if (surfA.ConstructionType.ElementNumber != ElementNumber.InteriorWall)
                                                        {
                                                            throw new InvalidOperationException($"Room No. {roomA.No}{roomNameA} , Surface: {surfA.LocalName} is not InteriorWall.");
                                                        }
                                                    }
                                                    //isManulAssignedがfalseだから
                                                    surfA.SurfaceType = THERB.Room.SurfaceType.InteriorWall;

                                                    //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                    surfB.Enabled = false;
                                                    resultList.Add((roomA, surfA, roomB));
                                                    // break leaves only the surfB loop, so surfA is not
                                                    // compared with further surfaces of roomB, and the
                                                    // search continues with roomA's next surface.
                                                    break;
                                                }
                                                else if (!surfA.HasInteriorDoor && surfB.HasInteriorDoor)
                                                {
                                                    if (surfB.ConstructionType != null)
                                                    {
                                                        if (surfB.ConstructionType.ElementNumber != ElementNumber.InteriorWall)
                                                        {
                                                            throw new InvalidOperationException($"Room No. {roomB.No}{roomNameB} , Surface: {surfB.LocalName} is not InteriorWall.");
                                                        }
                                                    }
                                                    //isManulAssignedがfalseだから
                                                    surfB.SurfaceType = THERB.Room.SurfaceType.InteriorWall;
                                                    //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                    surfA.Enabled = false;
                                                    // Roles are swapped in the record: roomB owns the
                                                    // kept surface and roomA is the neighbour.
                                                    resultList.Add((roomB, surfB, roomA));
                                                    break;
                                                }
                                                else if (surfA.HasInteriorDoor || surfB.HasInteriorDoor)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    // Without doors, any manual construction on either
                                                    // side must use the InteriorWall element before the
                                                    // code decides which surface to keep.
                                                    if (surfA.ConstructionType != null)
                                                    {
                                                        if (surfA.ConstructionType.ElementNumber != ElementNumber.InteriorWall)
                                                        {
                                                            throw new InvalidOperationException($"Room No. {roomA.No}{roomNameA}, Surface: {surfA.LocalName} is not InteriorWall.");
                                                        }
                                                    }

                                                    if (surfB.ConstructionType != null)
                                                    {
                                                        if (surfB.ConstructionType.ElementNumber != ElementNumber.InteriorWall)
                                                        {
                                                            throw new InvalidOperationException($"Room No. {roomB.No}{roomNameB}, Surface: {surfB.LocalName} is not InteriorWall.");
                                                        }
                                                    }

                                                    //手動で入力した構成が無ければ続行
                                                    if (surfA.ConstructionType == null && surfB.ConstructionType == null)
                                                    {
                                                        //isManulAssignedがfalseだから
                                                        surfA.SurfaceType = THERB.Room.SurfaceType.InteriorWall;
                                                        //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                        surfB.Enabled = false;
                                                        // Neither side has a manual construction, so surfA
                                                        // is kept.
                                                        resultList.Add((roomA, surfA, roomB));
                                                        break;
                                                    }
                                                    else if (surfA.ConstructionType != null && surfB.ConstructionType == null)
                                                    {
                                                        //isManulAssignedがfalseだから
                                                        surfA.SurfaceType = THERB.Room.SurfaceType.InteriorWall;
                                                        //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                        surfB.Enabled = false;
                                                        // Only surfA has a construction, so surfA is kept
                                                        // and its construction survives.
                                                        resultList.Add((roomA, surfA, roomB));
                                                        break;
                                                    }
                                                    else if (surfA.ConstructionType == null && !(surfB.ConstructionType == null))
                                                    {
                                                        //isManulAssignedがfalseだから
                                                        surfB.SurfaceType = THERB.Room.SurfaceType.InteriorWall;
                                                        //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                        surfA.Enabled = false;
                                                        // Only surfB has a construction, so surfB is kept
                                                        // instead and the roles swap in the record.
                                                        resultList.Add((roomB, surfB, roomA));
                                                        break;
                                                    }
                                                    else if (surfA.ConstructionType == surfB.ConstructionType)
                                                    {
                                                        //isManulAssignedがfalseだから
                                                        surfA.SurfaceType = THERB.Room.SurfaceType.InteriorWall;
                                                        //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                        surfB.Enabled = false;
                                                        // Both have constructions that are equal under ==,
                                                        // so surfA is kept.
                                                        resultList.Add((roomA, surfA, roomB));
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // Two different manual constructions on one shared
                                                        // surface cannot be merged.
                                                        throw new InvalidOperationException("ConstructionType of the two BuildingSurfaces are conflicting.\n" + messageStringCase);
                                                    }

                                                }
                                            }
                                            else if (surfA.BuildingComponentType == BuildingComponentType.Roof || surfA.BuildingComponentType == BuildingComponentType.Floor)
                                            {
                                                // Roofs and floors follow the same keep-or-disable
                                                // rules as door-less walls, checked against the
                                                // FloorAndCeiling element and marked
                                                // FloorAndCeiling.
                                                if (surfA.ConstructionType != null)
                                                {
                                                    if (surfA.ConstructionType.ElementNumber != ElementNumber.FloorAndCeiling)
                                                    {
                                                        throw new InvalidOperationException($"Room No. {roomA.No}{roomNameA}, Surface: {surfA.LocalName} is not FloorAndCeiling.");
                                                    }
                                                }

                                                if (surfB.ConstructionType != null)
                                                {
                                                    if (surfB.ConstructionType.ElementNumber != ElementNumber.FloorAndCeiling)
                                                    {
                                                        throw new InvalidOperationException($"Room No. {roomB.No}{roomNameB}, Surface: {surfB.LocalName} is not FloorAndCeiling.");
                                                    }
                                                }

                                                //手動で入力した構成が無ければ続行
                                                if (surfA.ConstructionType == null && surfB.ConstructionType == null)
                                                {
                                                    //isManulAssignedがfalseだから
                                                    surfA.SurfaceType = THERB.Room.SurfaceType.FloorAndCeiling;
                                                    //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                    surfB.Enabled = false;
                                                    // Example: room 1's floor coincides with room 2's
                                                    // roof, neither has a construction, and room 1 is
                                                    // visited first. Room 1's floor becomes
                                                    // FloorAndCeiling, room 2's roof is disabled, and
                                                    // room 2 later receives room 1's floor surface.
                                                    resultList.Add((roomA, surfA, roomB));
                                                    break;
                                                }
                                                else if (surfA.ConstructionType != null && surfB.ConstructionType == null)
                                                {
                                                    //isManulAssignedがfalseだから
                                                    surfA.SurfaceType = THERB.Room.SurfaceType.FloorAndCeiling;
                                                    //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                    surfB.Enabled = false;
                                                    resultList.Add((roomA, surfA, roomB));
                                                    break;
                                                }
                                                else if (surfA.ConstructionType == null && surfB.ConstructionType != null)
                                                {
                                                    //isManulAssignedがfalseだから
                                                    surfB.SurfaceType = THERB.Room.SurfaceType.FloorAndCeiling;
                                                    //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                    surfA.Enabled = false;
                                                    resultList.Add((roomB, surfB, roomA));
                                                    break;
                                                }
                                                else if (surfA.ConstructionType == surfB.ConstructionType)
                                                {
                                                    //isManulAssignedがfalseだから
                                                    surfA.SurfaceType = THERB.Room.SurfaceType.FloorAndCeiling;
                                                    //Enabledをfalseにしてたら、dataset関数で壁が無視されるから
                                                    surfB.Enabled = false;
                                                    resultList.Add((roomA, surfA, roomB));
                                                    break;

                                                }
                                                else
                                                {
                                                    throw new InvalidOperationException("ConstructionType of the two BuildingSurfaces are conflicting.\n" + messageStringCase);
                                                }
                                            }
                                            else
                                            {
                                                // Component types other than wall, roof or floor are
                                                // not supported for shared surfaces.
                                                throw new Exception("Unsupported surface orientation.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each record holds (owner room, kept surface, neighbour room); this step uses only
            // the surface and the neighbour.
            foreach ((THERB.Room.Room, BuildingSurface, THERB.Room.Room) value in resultList)
            {
                BuildingSurface resultBuildingSurface = value.Item2;

                THERB.Room.Room resultRoom = value.Item3;
                // The neighbour sees the shared surface from the other side, so it is filed under
                // the orientation that GetOppositeOrientation returns for the kept surface's
                // orientation.
                SurfaceOrientation surfaceOrientation = SurfaceOrientationHelper.GetOppositeOrientation((SurfaceOrientation)resultBuildingSurface.Orientation);
                resultRoom.AddBuildingSurfaceDic(surfaceOrientation, resultBuildingSurface);

                //付箋4にあるMakeBuildingdataset関数内部で、使われているInteriorWallの方角をロードすることができないので、
                //手動でRoom2を指定=======================================================
                resultBuildingSurface.Room2 = resultRoom;


            }
            // Runs after every kept surface has been registered, so each room's dictionary ends
            // without the disabled halves.
            foreach (THERB.Room.Room room in building.Rooms)
            {
                room.RemoveDiabledBuildingSurfaceFromDic();
            }
        }

        /// <summary>
        /// Builds a Building from geometry and then appends shadings. A null or empty shading list
        /// is accepted. Any shading item that is neither a Brep nor an Extrusion throws and aborts
        /// the build.
        /// </summary>
        public static Building CreateBuilding(List<GeometryBase> room_geos, Rooms rooms_obj, List<Brep> win_geos, List<Brep> in_door_geos, List<GeometryBase> shading_geos)   //THERB.Room.BuildingSurface.cs内のコードで、Buildingが建っていない状態で、Buildingのインスタンスが要求されている
        {
            // 部屋の幾何情報から建物を生成。住棟単位に建物分割する必要性から、住棟単位の幾何情報の入力を前提とした設計にしています。
            Building building = CreateBuildingFromGeometries(room_geos, rooms_obj, win_geos, in_door_geos);

            // 受け取ったシェーディング情報をStripDataShadingに変換し、Buildingに保存する
            ShadingFactory shadingFactory = new ShadingFactory();
            if (shading_geos != null && shading_geos.Count > 0)
            {
                for (int i = 0; i < shading_geos.Count; i++)
                {
                    GeometryBase shadingGeometry = shading_geos[i];

                    //GHコンポーネントで入力されたシェーティングのサーフェスの形状がGeometryBaseなので、BrepかExtrusionに変換しなければならない。
                    Brep brep = shadingGeometry as Brep;
                    // An Extrusion is converted with ToBrep; any other type leaves brep null.
                    if (brep == null)
                    {
                        Extrusion extrusion = shadingGeometry as Extrusion;
                        if (extrusion != null)
                        {
                            brep = extrusion.ToBrep();
                        }
                    }

                    //GHコンポーネントで入力されたシェーティングのサーフェスの形状がGeometryBaseなので、BrepかExtrusionに変換しなければならない。以下もおなじ
                    if (brep != null)
                    {
                        // Names are 1-based: the item at index 0 becomes "Shading 1".
                        Shading shadingInstance = shadingFactory.CreateShading(brep, $"Shading {i + 1}");
                        building.Shadings.Add(shadingInstance);
                    }
                    else
                    {
                        // A null list element also ends up here and is reported as "null".
                        throw new InvalidOperationException($"Invalid shading geometry at index {i}. Expected Brep or Extrusion, but received {shadingGeometry?.GetType().Name ?? "null"}.");
                    }
                }
            }
            return building;
        }


        /// <summary>
        /// Creates one room per room geometry and appends any rooms passed in ready-made. It then
        /// installs windows and interior doors across all of them, names surfaces, and wraps the
        /// list in a new Building. A room geometry that is neither a Brep nor an Extrusion throws.
        /// </summary>
        public static Building CreateBuildingFromGeometries(List<GeometryBase> room_geos, Rooms rooms_obj, List<Brep> win_geos, List<Brep> in_door_geos)   //THERB.Room.BuildingSurface.cs内のコードで、Buildingが建っていない状態で、Buildingのインスタンスが要求されている
        {
            RoomFactory roomFactory = new RoomFactory();
            Rooms rooms = new Rooms();
            foreach (var room_geo in room_geos)
            {
                
                var geo = room_geo as Brep;
                if (geo == null)
                {
                    Extrusion extrusion = room_geo as Extrusion;
                    if (extrusion != null)
                    {
                        geo = extrusion.ToBrep();
                    }
                }

                if (geo != null)
                {
                    // Each room is built from its Brep alone; the second argument is passed as
                    // null.
                    THERB.Room.Room roomInst = roomFactory.CreateRoom(geo, null);
                    rooms.Add(roomInst);
                }
                //geoが上までの処理を通ってもnullならば
                else
                {
                    throw new InvalidOperationException("Invalid ROOM geometry type. Expected Brep or a type with a ToBrep method.");
                }

            }
            //GrassHopperのコンポーネントで入力されたParameterの数だけ、たくさんのBuildingインスタンスが返されるため、
            //それぞれで呼ばれる度に、Buildingのインスタンスを作成し、アプリケーション側で受け取る仕組みを取っている。

            //rooms_objが存在すればBuildingクラスのコンストラクターに渡す前に、roomsに足さなければならない。
            if (rooms_obj != null)
            {
                // Appended before windows and doors are installed, so the ready-made rooms can
                // also receive openings.
                rooms.AddRange(rooms_obj);
            }

            //窓に関する情報の入力があれば
            if (win_geos != null)
            {
                // Windows are matched against the surfaces of every room in the list; a null list
                // skips this step, and the same holds for interior doors below.
                roomFactory.InstallWindowsToBuildingSurfaces(rooms, win_geos, true);
            }

            //内部ドアに関する情報の入力があれば
            if (in_door_geos != null)
            {
                roomFactory.InstallInteriorDoorsToBuildingSurfaces(rooms, in_door_geos, true);
            }

            foreach (THERB.Room.Room room in rooms)
            {
                // Local names are set only once all rooms and openings exist; the merging messages
                // and errors later print these names.
                room.SetLocalNames();
            }

            return new Building(rooms);
        }

        #endregion
    }
}
