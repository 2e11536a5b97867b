/*
 * Orders Revit connectors for sorting. Every round connector comes before every rectangular or
 * oval one, and round connectors are ranked among themselves by radius. Rectangular and oval
 * connectors are ranked together by their longer side, using DoubleExtensions.Compare with
 * Constants.Epsilon. Ties fall back to the connector Id, except a rectangle and an oval with the
 * same longer side, where the oval comes first.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
    public class ConnectorComparer : IComparer<Connector>
    {
        #region Fields

        /// <summary>
        /// One shared instance, exposed by Default; the class keeps no state, so the same object
        /// can serve any number of sorts.
        /// </summary>
        private static readonly ConnectorComparer defaultComparer = new ConnectorComparer();

        #endregion

        #region  Properties
        public static ConnectorComparer Default { get { return defaultComparer; } }
        #endregion

        #region Implements of IComparer<Connector>
        /// <summary>
        /// Both arguments must be non-null, since Id is read at once. Shapes other than Round,
        /// Rectangular and Oval throw NotSupportedException, unless the two Ids are equal.
        /// </summary>
        public int Compare(Connector x, Connector y)
        {
            // Equal Ids are treated as the same connector, so 0 is returned before either shape is
            // read.
            if (x.Id == y.Id) return 0;
            int kind = 0;
            switch (x.Shape)
            {
                case ConnectorProfileType.Round:
                    switch (y.Shape)
                    {
                        // 圆形 比较 圆形：比较半径。
                        case ConnectorProfileType.Round:
                            // A nonzero radius result decides the order; otherwise the Id breaks
                            // the tie, so two distinct round connectors never compare as 0.
                            kind = DoubleExtensions.Compare(x.Radius, y.Radius, Constants.Epsilon);
                            if (kind != 0) return kind;
                            // 半径相同 比较 Id。
                            return Comparer<int>.Default.Compare(x.Id, y.Id);
                        // 圆形 比较 矩形：圆形靠前。
                        case ConnectorProfileType.Rectangular:
                            return -1;
                        case ConnectorProfileType.Oval:
                            // 圆形 比较 椭圆：
                            // 圆形靠前。
                            return -1;
                        default:
                            throw new NotSupportedException("不支持的连接器类别。");
                    }
                case ConnectorProfileType.Rectangular:
                    // Width and height may come in either orientation; taking the larger one makes
                    // 0.3 by 0.5 and 0.5 by 0.3 rank the same, both with length 0.5.
                    var xLength = Math.Max(x.Width, x.Height);
                    switch (y.Shape)
                    {
                        // 矩形 比较 圆形：矩形靠后。
                        case ConnectorProfileType.Round:
                            return 1;
                        // 矩形 比较 矩形：以长的那根轴为准，相同则比较 Id。
                        case ConnectorProfileType.Rectangular:
                            {
                                var yLength = Math.Max(y.Width, y.Height);
                                kind = DoubleExtensions.Compare(xLength, yLength, Constants.Epsilon);
                                if (kind != 0) return kind;
                                return Comparer<int>.Default.Compare(x.Id, y.Id);
                            }
                        // 矩形 比较 椭圆：以长的那根轴为准，相同则矩形靠后。
                        case ConnectorProfileType.Oval:
                            {
                                var yLength = Math.Max(y.Width, y.Height);
                                kind = DoubleExtensions.Compare(xLength, yLength, Constants.Epsilon);
                                if (kind != 0) return kind;
                                // On a tie with an oval, the rectangle goes after it, and the oval
                                // branch returns -1 for the same pair, so both directions agree.
                                // Example: rectangle 0.5 by 0.3 against oval 0.4 by 0.5 both have
                                // length 0.5, so this returns 1.
                                return 1;
                            }

                        default:
                            throw new NotSupportedException("不支持的连接器类别。");
                    }
                case ConnectorProfileType.Oval:
                    var _xLength = Math.Max(x.Width, x.Height);
                    switch (y.Shape)
                    {
                        // 椭圆 比较 圆形：椭圆居后。
                        case ConnectorProfileType.Round:
                            // Mirrors the round branch, which returns -1 against an oval, so round
                            // always sorts first.
                            return 1;
                        // 椭圆 比较 矩形：以长的那根轴为准，相同则椭圆靠前。
                        case ConnectorProfileType.Rectangular:
                            {
                                var _yLength = Math.Max(y.Width, y.Height);
                                kind = DoubleExtensions.Compare(_xLength, _yLength, Constants.Epsilon);
                                if (kind != 0) return kind;
                                return -1;
                            }
                        // 椭圆 比较 椭圆：以长的那根轴为准，相同则比较 Id。
                        case ConnectorProfileType.Oval:
                            {
                                var _yLength = Math.Max(y.Width, y.Height);
                                kind = DoubleExtensions.Compare(_xLength, _yLength, Constants.Epsilon);
                                if (kind != 0) return kind;
                                return Comparer<int>.Default.Compare(x.Id, y.Id);
                            }
                        default:
                            throw new NotSupportedException("不支持的连接器类别。");
                    }
                // Any other shape of x, such as an unsupported profile type, stops the sort with
                // this exception.
                default:
                    throw new NotSupportedException("不支持的连接器类别。");
            }
        }
        #endregion

    }


}
