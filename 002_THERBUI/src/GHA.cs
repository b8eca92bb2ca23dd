using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace THERB_UI
{
    /// <summary>
    /// Grasshopper reads this class to describe the library when it loads.
    /// </summary>
    public class THERB_UIInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "THERB UI";
            }
        }
        /// <summary>
        /// A null icon means the library shows no image of its own.
        /// </summary>
        public override Bitmap Icon
        {
            get
            {
                //Return a 24x24 pixel bitmap to represent this GHA library.
                return null;
            }
        }
        public override string Description
        {
            get
            {
                //Return a short string describing the purpose of this GHA library.
                return "";
            }
        }
        public override Guid Id
        {
            get
            {
                // This ID identifies the library. Changing it makes Grasshopper treat it as a
                // different assembly.
                return new Guid("a0920d90-e292-4877-925b-5f495dd341d2");
            }
        }

        public override string AuthorName
        {
            get
            {
                //Return a string identifying you or your company.
                return "";
            }
        }
        public override string AuthorContact
        {
            get
            {
                //Return a string representing your preferred contact details.
                return "";
            }
        }
    }
}
