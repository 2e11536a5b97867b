using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using RevitCommon.Attr;
using System.Collections.Generic;

namespace Connection
{
    /// <summary>
    /// 两条管道的L形连接
    /// </summary>
    /// <seealso cref="ConnectionBase" />
    public sealed class LConnection : ElbowBase
    {
        /// <summary>
        /// The climb angle
        /// </summary>
        [Persistent]
        private readonly double climbAngle;

        /// <summary>
        /// The climb conn z
        /// </summary>
        [Persistent]
        private readonly XYZ climbConnZ;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="master">The master.</param>
        /// <param name="slave">The slave.</param>
        /// <param name="masConnZ">The mas conn z.</param>
        /// <param name="slaConnZ">The sla conn z.</param>
        /// <param name="angle">The angle.</param>
        [CutProjSec]
        public LConnection(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ, double angle = Math.PI / 2)
          : base(master, slave, masConnZ, slaConnZ)
        {
            // get the intersection and connect direction
            MEPCurve masterCurve = null;
            MEPCurve slaveCurve = null;
            this.TryGetMepCurve(this.MasterId, ref masterCurve);
            this.TryGetMepCurve(this.SlaveId, ref slaveCurve);
            // The gap between the closest points of the two centre lines decides whether a climb
            // is needed at all.
            var vectors = masterCurve.GetLine().GetOverlapedPoints(slaveCurve.GetLine());
            var dist = vectors.First - vectors.Second;
            if (dist.GetLength().GreaterThan(SHORT_LENGTH))
            {
                // Only round pipes at right angles use the requested climb angle; the climb
                // direction is the slave direction turned toward the gap.
                if (masterCurve.IsRound() && slaveCurve.IsRound() && masConnZ.IsPerpendicularTo(slaConnZ))
                {
                    // two circle pipe perpendicular to each other and those side is tangency
                    this.climbAngle = angle;
                    this.climbConnZ = this.SlaveConnZ.RotateTo(vectors.First - vectors.Second, this.ClimbAngle);
                }
                else
                {
                    // Other shapes always climb straight across the gap at a right angle.
                    this.climbAngle = Math.PI / 2;
                    this.climbConnZ = vectors.First - vectors.Second;
                }
            }
            else
            {
                // A gap within SHORT_LENGTH counts as meeting lines; the zero climb direction
                // makes Execute use a single elbow.
                this.climbAngle = 0;
                this.climbConnZ = XYZ.Zero;
            }
        }

        /// <summary>
        /// Gets the climb angle.
        /// </summary>
        /// <value>
        /// The climb angle.
        /// </value>
        public double ClimbAngle
        {
            [CutProjSec]
            get { return this.climbAngle; }
        }

        /// <summary>
        /// Gets the climb conn z.
        /// </summary>
        /// <value>
        /// The climb conn z.
        /// </value>
        public XYZ ClimbConnZ
        {
            [CutProjSec]
            get { return this.climbConnZ; }
        }

        /// <summary>
        /// 执行连接操作
        /// </summary>
        /// <returns>如果执行成功，则返回值有意义</returns>
        [CutProjSec]
        public override IEnumerable<Element> Execute()
        {
            var result = new List<Element>();
            MEPCurve master = null;
            MEPCurve slave = null;

            XYZ masterOrient;
            XYZ slaveOrient;

            var useOne = false;

            using (var sub = new SubTransaction(this.Doc))
            {
                sub.Start();

                this.TryGetMepCurve(this.MasterId, ref master);
                this.TryGetMepCurve(this.SlaveId, ref slave);

                masterOrient = master.GetDirectionVector().Normalize();
                slaveOrient = slave.GetDirectionVector().Normalize();
                // A zero climb direction means no offset has to be bridged, so the double elbow is
                // skipped.
                if (this.ClimbConnZ.IsZeroLength())
                {
                    useOne = true;
                }
                else
                {
                    using (var sub1 = new SubTransaction(this.Doc))
                    {
                        sub1.Start();
                        try
                        {
                            this.TryGetMepCurve(this.MasterId, ref master);
                            this.TryGetMepCurve(this.SlaveId, ref slave);

                            var elbow = new LDoubleElbow(master, slave, this.MasterConnZ, this.SlaveConnZ, this.ClimbAngle);
                            var items = elbow.Execute();
                            // Regenerate before validation so the pipe checks see the geometry
                            // after the double elbow.
                            this.Doc.Regenerate();

                            ValidMepCurve(master, masterOrient);
                            ValidMepCurve(slave, slaveOrient);

                            sub1.Commit();
                            result.AddRange(items);
                            useOne = false;
                        }
                        catch (ValidMepCurveException)
                        {
                            useOne = true;

                            // rolback the subtransaction also add some element in the result not clear, need clear
                            result.Clear();
                            sub1.RollBack();
                        }
                    }
                }

                // The fallback is a single elbow, which is also used when the double elbow fails
                // validation.
                if (useOne)
                {
                    using (var sub1 = new SubTransaction(this.Doc))
                    {
                        sub1.Start();

                        this.TryGetMepCurve(this.MasterId, ref master);
                        this.TryGetMepCurve(this.SlaveId, ref slave);

                        var two = new ElbowTwo(master, slave, this.MasterConnZ, this.SlaveConnZ);
                        result.AddRange(two.Execute());
                        sub1.Commit();
                    }
                }

                sub.Commit();
            }

            return result;
        }
    }
}
