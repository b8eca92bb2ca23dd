using Rhino;
using Rhino.Geometry;

namespace THERB.Room
{
    /// <summary>
    /// ジオメトリの分類ユーティリティ。
    /// </summary>
    public static class GeometryCheckerFactory
    {
        /// <summary>
        /// 受け取ったジオメトリが「厳密なソリッド Brep か」どうかを判定します。
        /// </summary>
        /// <param name="geometry">判定対象のジオメトリ</param>
        /// <returns>true: ソリッド／false: それ以外</returns>
        public static bool IsSolid(GeometryBase geometry)
        {
            // Brep 型にキャストできなければ false
            if (geometry is Brep brep)
                return brep.IsSolid;
            // Only a Brep can count as solid. Other geometry types, such as extrusions or meshes,
            // return false even when closed.
            return false;
        }

        /// <summary>
        /// サーフェス (または厚みなしの Brep サーフェス) かどうかを判定します。
        /// </summary>
        public static bool IsSurface(GeometryBase geometry)
        {
            if (geometry is Surface)
                return true;

            // A single-face Brep counts as a surface only while it is open; a solid never counts.
            if (geometry is Brep brep
                && brep.Surfaces.Count == 1   // 単一サーフェス Brep
                && !brep.IsSolid)             // かつソリッドでない
            {
                return true;
            }

            return false;
        }
    }
}
