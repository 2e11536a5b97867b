/*
 * Collects opening result records and turns each one into an opening family instance placed in the
 * Revit model. Callers add records with AddRecord, which skips duplicates.
 * CreateOpening(UIApplication) then opens one transaction on the first record's document and runs
 * the static CreateOpening for each record inside its own sub-transaction, so a record that throws
 * is rolled back and logged while the rest still commit. The static overload finds and activates
 * the family symbol, places the instance, and sets its size, length, placement and info
 * parameters. It then adds a void cut to an unlinked host and stores an entity on the instance,
 * and the record list is emptied afterwards even if the batch fails.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Detection
{
    /// <summary>
    /// 创建开槽的事务处理类。
    /// </summary>
    public class CreateOpeningHandler
    {
        private OpeningRule _rule;
        /// <summary>
        /// Pending records in insertion order. ClearRecords empties the list, and so does every
        /// CreateOpening(UIApplication) call through its finally block.
        /// </summary>
        private readonly IList<OpeningResultRecord> _records = new List<OpeningResultRecord>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CreateOpeningHandler(OpeningRule rule)
        {
            rule.AssertGenericNotNull("rule");

            this.Rule = rule;
        }

        public OpeningRule Rule
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _rule;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _rule = value;
            }
        }

        private IList<OpeningResultRecord> Records
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _records;
            }
        }

        public void AddRecord(OpeningResultRecord record)
        {
            record.AssertNotNull("record");

            // Contains uses the record type's equality, so adding an equal record twice leaves one
            // entry and it is processed once.
            if (!Records.Contains(record))
            {
                Records.Add(record);
            }
        }

        public void ClearRecords()
        {
            this.Records.Clear();
        }
        /// <summary>
        /// 创建开槽。
        /// </summary>
        public void CreateOpening(UIApplication app)
        {
            // The first record is used only to get the document. An empty list returns here before
            // any transaction is started.
            OpeningResultRecord sample = this.Records.FirstOrDefault();
            if (sample == null)
            {
                return;
            }

            try
            {
                Document doc = sample.GetDocument();
                doc.AssertNotNull("doc");

                using (Transaction tran = new Transaction(doc))
                {
                    // A single outer transaction wraps the whole batch, so all openings created in
                    // one call become one committed change.
                    tran.Start("生成洞口或套管");

                    foreach (OpeningResultRecord record in this.Records)
                    {
                        // Each record gets its own sub-transaction. If building its opening
                        // throws, only that record's changes are undone and the loop moves on to
                        // the next record.
                        using (SubTransaction subTran = new SubTransaction(doc))
                        {
                            subTran.Start();
                            try
                            {
                                CreateOpening(record);
                                subTran.Commit();
                            }
                            catch (Exception ex)
                            {
                                // The status is checked so RollBack is called only on a
                                // sub-transaction that is still in the started state.
                                if (subTran.GetStatus() == TransactionStatus.Started)
                                {
                                    subTran.RollBack();
                                }
                                // The exception is logged and not rethrown, so the outer
                                // transaction still commits every record that succeeded. A record
                                // whose symbol cannot be found returns false without throwing and
                                // simply commits an empty sub-transaction.
                                Logger.Error(ex, "创建洞口时出错。");
                            }
                        }
                    }

                    tran.Commit();
                }
            }
            finally
            {
                // Runs whether or not the transaction succeeded, so failed records are not retried
                // on the next call and must be added again.
                this.Records.Clear();
            }
        }
        /// <summary>
        /// 根据开槽检查的结果，在模型中创建开槽。
        /// </summary>
        public static bool CreateOpening(OpeningResultRecord openingResultRecord)
        {
            // Must run inside an open transaction because it creates and edits elements. Returns
            // false and creates nothing when no family symbol resolves, and throws if the record
            // carries no OpeningRuleRecord. On success it writes the new element id back to the
            // record.
            openingResultRecord.AssertNotNull("openingResultRecord");

            FamilySymbol openingSymbol = GetFamilySymbol(openingResultRecord);
            if (openingSymbol == null)
            {
                return false;
            }

            Document doc = openingResultRecord.GetDocument();
            doc.AssertNotNull("doc");

            OpeningData openingData = openingResultRecord.OpeningData;

            Level referenceLevel = openingData.GetLevel(doc);
            // The instance is first placed at the stored position on the record's level. Place is
            // called later with the position that the elbow adjustment below may have shifted.
            FamilyInstance opening = doc.Create.NewFamilyInstance(
                openingData.Position, openingSymbol, referenceLevel, StructuralType.NonStructural);

            // Create the opening family instance, then regenerate the document to update element bounding box.
            doc.Regenerate();

            // The body is built with the unique ids of both wrapped elements and of their link
            // instances. Null-conditional access leaves an id null when a wrap or its link
            // instance is absent.
            OpeningBody openingBody = new OpeningBody(doc, opening.Id,
                openingResultRecord.ElemWrap1?.LinkInstanceWrap?.UniqueId, openingResultRecord.ElemWrap1?.UniqueId,
                openingResultRecord.ElemWrap2?.LinkInstanceWrap?.UniqueId, openingResultRecord.ElemWrap2?.UniqueId);
            openingBody.Insulation = openingData.Insulation;
            openingBody.Orthogonal = openingData.Orthogonal;

            // 输出开槽的宿主埋入信息。
            openingBody.HostInstanceId = openingResultRecord.ElemWrap1?.LinkInstanceWrap?.Id;
            openingBody.HostId = openingResultRecord.ElemWrap1?.Id;
            openingBody.PipeInstanceId = openingResultRecord.ElemWrap2?.LinkInstanceWrap?.Id;
            openingBody.PipeId = openingResultRecord.ElemWrap2?.Id;

            // 开槽尺寸由开槽条件确定，不能受规则中设置的参数值的影响。
            // 先设置开槽尺寸参数，以便确定开槽长度。
            openingBody.SetSizeParameters(openingData);

            // A NaN radius means no curved face, and the length comes from the data unchanged.
            // Otherwise the opening is lengthened by the sagitta of the inner arc, the depth a
            // straight cut of the given diameter loses against a curve of that radius.
            if (!double.IsNaN(openingData.InnerFaceRadius))
            {
                // 对于弯头通常挖孔通常不是正垂直于管道，这样计算可以满足要求。
                double innerFaceRadius = openingData.InnerFaceRadius;

                // Regenerating applies the size parameters just set, so the outer diameter read
                // next reflects them.
                doc.Regenerate();

                double outerDiameter = openingBody.GetOuterDiameterParamValue();
                double diameter = openingData.Diameter;
                // The family's outer diameter replaces the record's diameter whenever the
                // parameter yields a number.
                if (!double.IsNaN(outerDiameter))
                {
                    diameter = outerDiameter;
                }

                // Here s is the distance from the arc centre to a chord of length diameter, and
                // extrudeLength is the sagitta. Example: radius 1.0 ft and diameter 0.5 ft give s
                // = sqrt(1 - 0.0625) ≈ 0.968 and extrudeLength ≈ 0.032 ft. The formula needs a
                // diameter of at most twice the radius; a larger diameter makes Math.Sqrt return
                // NaN.
                double s = Math.Sqrt(innerFaceRadius * innerFaceRadius - diameter * diameter / 4);
                double extrudeLength = innerFaceRadius - s;

                // Moves the position back along Direction by half the extra length. Together with
                // the length increase below, an opening centred on Position keeps its forward end
                // and gains the whole extrudeLength at the back.
                openingData.Position -= openingData.Direction * extrudeLength / 2;

                openingData.Length += extrudeLength;
                // 保险，考虑弯头的几何中心位置，加 1mm 的额外长度。
                openingData.Length += ((double)1).UnitMmToFt();
            }

            // 这里设置的是开槽长度。
            openingBody.SetLengthParam(openingData);

            // Placement uses the final position and length. The regenerate that follows updates
            // the geometry before the info parameters are written.
            openingBody.Place(openingData);
            doc.Regenerate();

            openingBody.SetInfoParam(openingData);

            // 如果关联的宿主是链接的，那么不能设置 void cut 关联。                    
            ElemWrap elemWrap1 = openingResultRecord.ElemWrap1;
            // Only a host in the same document can take an instance void cut. A linked host is
            // left uncut.
            if (!elemWrap1.IsLinked)
            {
                // 开槽被添加到墙的类型上。
                InstanceVoidCutUtils.AddInstanceVoidCut(doc, elemWrap1.Elem, opening);
            }

            // 在添加 void cut 关联之后，开槽的类型被更改，此时设置实体域。
            Entity entity = openingBody.GetEntity();
            opening.SetEntity(entity);
            // Stores the created element's id on the result so callers can find the opening
            // afterwards.
            openingResultRecord.OpeningId = opening.Id;

            return true;
        }

        private static FamilySymbol GetFamilySymbol(OpeningResultRecord openingResultRecord)
        {
            // The rule record supplies the family and symbol names. A result without one is
            // treated as an error and throws instead of returning false.
            OpeningRuleRecord ruleRecord = openingResultRecord.GetRuleRecord() as OpeningRuleRecord;
            if (ruleRecord == null)
            {
                throw new InvalidOperationException("洞口结果条目中找不到检查规则条目。");
            }

            Document doc = openingResultRecord.GetDocument();
            doc.AssertNotNull("doc");

            string familyName = ruleRecord.FamilyName;
            string symbolName = ruleRecord.SymbolName;

            // The category of the second wrapped element picks the pipe type, which limits the
            // family lookup to families configured for that type. If no family matches, the symbol
            // stays null and the caller returns false.
            OpeningPipeType pipeType = OpeningConfig.GetOpeningPipeType(openingResultRecord.ElemWrap2.BuiltInCategory);
            OpeningFamily family = OpeningConfig.GetFamily(pipeType, familyName);
            FamilySymbol symbol = family?.GetFamilySymbol(doc, symbolName);

            // 这个方法返回的 FamilySymbol 肯定是带有结构框架类型，不需要检查 IsStructural。
            if (symbol != null && !symbol.IsActive)
            {
                // A symbol has to be active before NewFamilyInstance can place it.
                symbol.Activate();
            }

            return symbol;
        }
    }
}
