// Stand-in for the host's Autodesk.Revit.DB.Curve (RevitAPI).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract class Curve : GeometryObject
    {
        internal const double Tol = 1e-6;

        internal double T0;
        internal double T1;
        internal bool Bound;

        protected Curve(double t0, double t1, bool bound)
        {
            T0 = t0;
            T1 = t1;
            Bound = bound;
        }

        internal abstract XYZ RawPoint(double t);

        internal abstract XYZ RawD1(double t);

        internal abstract XYZ RawD2(double t);

        internal abstract Curve TransformedCore(Transform transform);

        internal abstract Curve ReversedCore();

        public bool IsBound => Bound;

        public virtual bool IsCyclic => false;

        /// <summary>
        /// Internal in this stub; RevitAPI's Curve exposes Period as a public property.
        /// </summary>
        internal virtual double Period => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is not cyclic.");

        public Reference Reference { get; internal set; }

        public virtual double Length
        {
            get
            {
                if (!Bound && !IsCyclic)
                {
                    return double.PositiveInfinity;
                }
                // Simpson's rule on the speed |C'(t)|.
                GetDomain(out var a, out var b);
                const int n = 256;
                var h = (b - a) / n;
                var sum = RawD1(a).GetLength() + RawD1(b).GetLength();
                for (var i = 1; i < n; i++)
                {
                    sum += RawD1(a + i * h).GetLength() * (i % 2 == 1 ? 4 : 2);
                }
                return sum * h / 3;
            }
        }

        /// <summary>
        /// Returns Length itself here, the same Simpson-rule estimate over 256 intervals; in
        /// RevitAPI, ApproximateLength is a separate, quicker estimate that can differ from Length.
        /// </summary>
        public double ApproximateLength => Length;

        internal void GetDomain(out double a, out double b)
        {
            if (Bound)
            {
                a = T0;
                b = T1;
            }
            else if (IsCyclic)
            {
                a = 0;
                b = Period;
            }
            else
            {
                a = T0;
                b = T1;
            }
        }

        public XYZ GetEndPoint(int index)
        {
            if (!Bound)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound.");
            }
            return RawPoint(GetEndParameter(index));
        }

        public double GetEndParameter(int index)
        {
            if (index == 0)
            {
                return T0;
            }
            if (index == 1)
            {
                return T1;
            }
            throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(index));
        }

        public double ComputeRawParameter(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);

        public XYZ Evaluate(double parameter, bool normalized) =>
            RawPoint(normalized ? ComputeRawParameter(parameter) : parameter);

        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            var t = normalized ? ComputeRawParameter(parameter) : parameter;
            var scale = normalized ? T1 - T0 : 1.0;
            var d1 = RawD1(t) * scale;
            var d2 = RawD2(t) * (scale * scale);
            var result = Transform.Identity;
            result.Origin = RawPoint(t);
            result.BasisX = d1;
            result.BasisY = d2;
            var b = d1.CrossProduct(d2);
            result.BasisZ = b.IsZeroLength() ? XYZ.Zero : b.Normalize();
            return result;
        }

        public void MakeBound(double startParameter, double endParameter)
        {
            if (endParameter <= startParameter)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end parameter must be greater than the start parameter.");
            }
            T0 = startParameter;
            T1 = endParameter;
            Bound = true;
        }

        public void MakeUnbound()
        {
            Bound = false;
            if (IsCyclic)
            {
                T0 = 0;
                T1 = Period;
            }
            else
            {
                T0 = double.NegativeInfinity;
                T1 = double.PositiveInfinity;
            }
        }

        public Curve Clone()
        {
            var copy = (Curve)MemberwiseClone();
            return copy;
        }

        public Curve CreateTransformed(Transform transform) => TransformedCore(transform);

        public Curve CreateReversed()
        {
            if (!Bound)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound.");
            }
            return ReversedCore();
        }

        public virtual IntersectionResult Project(XYZ point)
        {
            GetDomain(out var a, out var b);
            var t = ClosestParameter(point, a, b);
            var p = RawPoint(t);
            return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point) };
        }

        internal double ClosestParameter(XYZ point, double a, double b)
        {
            const int n = 256;
            var h = (b - a) / n;
            var best = a;
            var bestD = double.MaxValue;
            for (var i = 0; i <= n; i++)
            {
                var t = a + i * h;
                var d = RawPoint(t).DistanceTo(point);
                if (d < bestD)
                {
                    bestD = d;
                    best = t;
                }
            }
            // Golden-section refinement around the best sample.
            var lo = Math.Max(a, best - h);
            var hi = Math.Min(b, best + h);
            var g = (Math.Sqrt(5) - 1) / 2;
            for (var k = 0; k < 80; k++)
            {
                var m1 = hi - g * (hi - lo);
                var m2 = lo + g * (hi - lo);
                if (RawPoint(m1).DistanceTo(point) < RawPoint(m2).DistanceTo(point))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return (lo + hi) / 2;
        }

        public double Distance(XYZ point) => Project(point).Distance;

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            if (this is Line l1 && curve is Line l2)
            {
                return CurveIntersector.LineLine(l1, l2, resultArray);
            }
            if (this is Line la && curve is Arc aa)
            {
                return CurveIntersector.LineArc(la, aa, resultArray, false);
            }
            if (this is Arc ab && curve is Line lb)
            {
                return CurveIntersector.LineArc(lb, ab, resultArray, true);
            }
            return CurveIntersector.General(this, curve, resultArray);
        }

        /// <summary>
        /// returnAllCriticalPoints is ignored here, and the list always holds exactly one pair,
        /// found by alternating projections or, for two lines, by LineClosest; RevitAPI can return
        /// every critical pair when that flag is true.
        /// </summary>
        public void ComputeClosestPoints(Curve otherCurve, bool withinThisCurveBounds, bool withinOtherCurveBounds,
            bool returnAllCriticalPoints, out IList<ClosestPointsPairBetweenTwoCurves> resultList)
        {
            var c1 = Clone();
            var c2 = otherCurve.Clone();
            if (!withinThisCurveBounds && c1.Bound)
            {
                c1.MakeUnbound();
            }
            if (!withinOtherCurveBounds && c2.Bound)
            {
                c2.MakeUnbound();
            }
            double s;
            double t;
            if (c1 is Line l1 && c2 is Line l2)
            {
                CurveIntersector.LineClosest(l1, l2, out s, out t);
            }
            else
            {
                // Start from the best sample of the one curve projected on the other, then alternate projections.
                var first = c1.Bound || c1.IsCyclic ? c1 : c2;
                var second = ReferenceEquals(first, c1) ? c2 : c1;
                first.GetDomain(out var a, out var b);
                var best = double.MaxValue;
                double u = a;
                double v = 0;
                const int n = 128;
                for (var i = 0; i <= n; i++)
                {
                    var x = a + (b - a) * i / n;
                    var pr = second.Project(first.RawPoint(x));
                    if (pr.Distance < best)
                    {
                        best = pr.Distance;
                        u = x;
                        v = pr.Parameter;
                    }
                }
                for (var k = 0; k < 50; k++)
                {
                    var pu = first.Project(second.RawPoint(v));
                    u = pu.Parameter;
                    v = second.Project(first.RawPoint(u)).Parameter;
                }
                s = ReferenceEquals(first, c1) ? u : v;
                t = ReferenceEquals(first, c1) ? v : u;
            }
            var p1 = c1.RawPoint(s);
            var p2 = c2.RawPoint(t);
            resultList = new List<ClosestPointsPairBetweenTwoCurves>
            {
                new ClosestPointsPairBetweenTwoCurves
                {
                    XYZPointOnFirstCurve = p1,
                    XYZPointOnSecondCurve = p2,
                    ParameterOnFirstCurve = s,
                    ParameterOnSecondCurve = t,
                    Distance = p1.DistanceTo(p2),
                },
            };
        }

        /// <summary>
        /// Unless a subclass overrides TessellationCount, this gives 65 points at 64 equal
        /// parameter steps, whatever the curve's size; RevitAPI instead chooses tessellation points
        /// to keep the polyline within a tolerance of the curve.
        /// </summary>
        public virtual IList<XYZ> Tessellate()
        {
            GetDomain(out var a, out var b);
            var n = TessellationCount(a, b);
            var list = new List<XYZ>();
            for (var i = 0; i <= n; i++)
            {
                list.Add(RawPoint(a + (b - a) * i / n));
            }
            return list;
        }

        internal virtual int TessellationCount(double a, double b) => 64;

        public override string ToString() => GetType().FullName;
    }
}
