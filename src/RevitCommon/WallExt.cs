/*
 * Wall helpers: one returns the member walls of a stacked wall, and the other works out a wall's
 * bottom and top elevations from its first referenced level, its base offset and its user height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <summary>
    /// Wall类扩展方法
    /// </summary>
    public static class WallExt
    {
        /// <summary>
        /// 获取叠层墙中的子墙
        /// </summary>
        /// <param name="stackedWall">叠层墙</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Wall> GetStackedWallMembers(this Wall stackedWall)
        {
            // 参数有效性检验
            stackedWall.AssertNotNullAndValid(nameof(stackedWall));

            // 确定参数类型不是叠层墙抛出异常
            if (ElementExt.GetBuiltInCategory(stackedWall) != BuiltInCategory.OST_StackedWalls)
            {
                // Walls outside the OST_StackedWalls category are rejected here, before any member
                // ids are read.
                throw new InvalidOperationException($"{stackedWall} 不是叠层墙。");
            }

            IList<ElementId> ids = stackedWall.GetStackedWallMemberIds();
            IList<Element> elements = stackedWall.Document.GetElements(ids);
            IList<Wall> walls = new List<Wall>();
            // The foreach casts each element to Wall, so a non-wall element throws
            // InvalidCastException, while null entries pass the cast and are skipped below.
            foreach (Wall wall in elements)
            {
                if(wall!=null)
                {
                    walls.Add(wall);
                }
            }
            return walls;
        }

        /// <summary>
        /// 获取墙的底高度和顶高度
        /// </summary>
        /// <param name="wall">墙</param>
        /// <returns>Pair</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<Double,Double> GetBottomTopElevation(this Wall wall)
        {
            Pair<Double, Double> pair = new Pair<double, double>();
            // First throws if the wall has no referenced level. The bottom is that level's
            // elevation plus the base offset, and the top adds the user height: elevation 10,
            // offset 1 and height 9 give 11 and 20.
            Level level = wall.GetReferLevels().First();
            Double offset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            pair.First = level.Elevation + offset;
            Double height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            pair.Second = pair.First + height;
            return pair;
        }
    }
}
