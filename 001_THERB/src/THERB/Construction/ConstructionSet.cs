/*
 * Groups one construction per building element slot: exterior wall, interior wall, floor and
 * ceiling, roof, ground, window and interior door. Each setter compares the incoming value's
 * ElementNumber with its slot and stores the value only on a match; otherwise it throws
 * ArgumentException, so a slot never holds a construction tagged for another element. Every slot
 * is null until assigned, and the getters return whatever was stored without further checks.
 */
using System;

namespace THERB.Construction
{
    /// <summary>
    /// 壁・床・屋根などの構成。建物情報の中でも括りだして定義する。
    /// </summary>
    public class ConstructionSet
    {
        /// <summary>
        /// 外壁構法
        /// </summary>
        private ConstructionType exWall;
        /// <summary>
        /// 内壁構法
        /// </summary>
        private ConstructionType inWall;
        /// <summary>
        /// 床・天井構法
        /// </summary>
        private ConstructionType flrCling;
        /// <summary>
        /// 屋根構法
        /// </summary>
        private ConstructionType roof;
        /// <summary>
        /// 接地墓構法
        /// </summary>
        private ConstructionType ground;
        /// <summary>
        /// 窓構法
        /// </summary>
        private WindowType window;
        /// <summary>
        /// 室内建具構法
        /// </summary>
        private ConstructionType inDoor;

        /// <summary>
        /// Leaves every slot null; callers fill the slots through the property setters, in any
        /// order.
        /// </summary>
        public ConstructionSet()
        {
        }

        public ConstructionType ExteriorWall
        {
            get { return exWall; }
            set
            {
                // The slot is matched by ElementNumber, not by the object's type: a
                // ConstructionType built with ElementNumber.Roof is rejected here even though it
                // is a ConstructionType. A null value fails earlier, with NullReferenceException
                // when its ElementNumber is read.
                if (value.ElementNumber == ElementNumber.ExteriorWall)
                {
                    exWall = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Exterior Wall Construction Type is not specified for the Ex-wall.");
                }
            }
        }
        public ConstructionType InteriorWall
        {
            get { return inWall; }
            set
            {
                // Exterior and interior walls have separate codes (1 and 2), so a wall
                // construction must be built with the code of the slot it goes into.
                if (value.ElementNumber == ElementNumber.InteriorWall)
                {
                    inWall = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Interior Wall Construction Type is not specified for the In-wall.");
                }
            }
        }
        public ConstructionType FloorAndCeiling
        {
            get { return flrCling; }
            set
            {
                if (value.ElementNumber == ElementNumber.FloorAndCeiling)
                {
                    flrCling = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Flr&cling Construction Type is not specified for the Flr&cling.");
                }
            }
        }
        public ConstructionType Roof
        {
            get { return roof; }
            set
            {
                if (value.ElementNumber == ElementNumber.Roof)
                {
                    roof = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Roof Construction Type is not specified for the Roof.");
                }
            }
        }
        public ConstructionType Ground
        {
            get { return ground; }
            set
            {
                if (value.ElementNumber == ElementNumber.Ground)
                {
                    ground = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Ground Construction Type is not specified for the Ground.");
                }
            }
        }
        public WindowType Window
        {
            get { return window; }
            set
            {
                // Unlike the other slots, this one takes a WindowType and checks for
                // ElementNumber.Glazing, because the enum has no Window member.
                if (value.ElementNumber == ElementNumber.Glazing)
                {
                    window = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Window Type is not specified for the Window.");
                }
            }
        }
        public ConstructionType InteriorDoor
        {
            get { return inDoor; }
            set
            {
                if (value.ElementNumber == ElementNumber.InteriorDoor)
                {
                    inDoor = value;
                }
                else
                {
                    throw new ArgumentException(
                        $"Interior Door Construction Type is not specified for the In-Door.");
                }
                
            }
        }
    }
}
