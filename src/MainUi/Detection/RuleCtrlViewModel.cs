/*
 * Edits one detection rule's record list. InitFromRule copies the rule's records into an
 * observable collection, and the relay commands edit that collection. Only RefreshRecords writes
 * the records back to the rule, together with the piping-diameter criterion. The criterion is held
 * as a display evaluator plus an integer value, which RefreshRecords maps to the rule's
 * NumericEvaluator. Adding, copying or deleting a record, or changing a kind, sends
 * "ResetMarkRecords" through the default Messenger; this instance also handles that token,
 * recomputing each record's duplicate and validity messages and then sending "MarkRecords".
 * currentIndex tracks the selected row, with -1 meaning none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Common;
using RevitCommon;
using Detection;
using MainUi.ViewModel;

// ReSharper disable ExplicitCallerInfoArgument
// ReSharper disable PossibleInvalidOperationException
// ReSharper disable UnusedParameter.Global
// ReSharper disable MemberCanBePrivate.Global

// ReSharper disable InconsistentNaming
#pragma warning disable

namespace MainUi.Detection
{
	public class RuleCtrlViewModel : ViewModelBase
	{
		#region MemberVariables

		/// <summary>
		/// Parent view model: it supplies CurrentRule at construction and receives SetModifiedFlag
		/// after most edits.
		/// </summary>
		private readonly RulesCtrlViewModel rulesViewModel;
		private IRule rule;

		private DisplayNumericEvaluator displayPipingDiameterEvaluator;
		private int pipingDiameterValue;
		private bool pipingDiameterValueEnabled;

		/// <summary>
		/// Typed as object for binding, but RefreshRecords and ResetMarkRecords cast every entry to
		/// IRuleRecord, so only IRuleRecord instances may be inserted.
		/// </summary>
		private readonly ObservableCollection<object> ruleRecords = new ObservableCollection<object>();
		/// <summary>
		/// Refilled by RuleBase.GetIdenticalRecords in ResetMarkRecords; ExistsIn searches each
		/// inner list for a record.
		/// </summary>
		private readonly IList<IList<IRuleRecord>> identicalRecords = new List<IList<IRuleRecord>>();
		private readonly IList<IList<IRuleRecord>> overlappedRecords = new List<IList<IRuleRecord>>();
		/// <summary>
		/// -1 means no selection. It is not clamped when the collection shrinks, so CurrentRecord
		/// checks both bounds.
		/// </summary>
		private int currentIndex = -1;

		private readonly RelayCommand addRecordCmd;
		private readonly RelayCommand copyRecordCmd;
		private readonly RelayCommand deleteRecordCmd;
		private readonly RelayCommand moveUpRecordCmd;
		private readonly RelayCommand moveDownRecordCmd;

		#endregion

		#region Constructor

		public RuleCtrlViewModel(RulesCtrlViewModel rulesViewModel)
		{
			addRecordCmd = new RelayCommand(
				AddRecord,
				CanAddRecord
			);
			copyRecordCmd = new RelayCommand(
				CopyRecord,
				CanCopyRecord
			);
			deleteRecordCmd = new RelayCommand(
				DeleteRecord,
				CanDeleteRecord
			);
			moveUpRecordCmd = new RelayCommand(
				MoveUpRecord,
				CanMoveUpRecord
			);
			moveDownRecordCmd = new RelayCommand(
				MoveDownRecord,
				CanMoveDownRecord
			);

			this.rulesViewModel = rulesViewModel;
			// Only the rule reference is taken here; RuleRecords stays empty until InitFromRule
			// runs.
			Rule = RulesViewModel.CurrentRule;

			// Both registrations stay active until Cleanup unregisters this instance from the
			// static default messenger.
			Messenger.Default.Register<KindRank>(this, "ModifyKind", ModifyKind);
			Messenger.Default.Register<object>(this, "ResetMarkRecords", ResetMarkRecords);
		}

		#endregion

		#region Properties

		#region RulesViewModel

		public RulesCtrlViewModel RulesViewModel => rulesViewModel;

		#endregion

		#region Rule

		public IRule Rule
		{
			get => rule;
			set => Set(ref rule, value);
		}

		#endregion

		#region Opening

		public bool Insulation
		{
			// Reads as false when there is no rule.
			get => Rule?.Insulation == true;
			set
			{
				if (Rule == null)
					return;

				// Skipping equal values keeps a binding that writes back the same value from
				// marking the rules modified.
				if (Rule.Insulation == value)
					return;

				Rule.Insulation = value;

				RulesViewModel.SetModifiedFlag();

				RaisePropertyChanged();
			}
		}

		public bool WallOpeningOrthogonal
		{
			get
			{
				var opRule = Rule as OpeningRule;
				// Reads as true for a missing or non-opening rule; the setter ignores those cases.
				return opRule?.WallOpeningOrthogonal ?? true;
			}
			set
			{
				var opRule = Rule as OpeningRule;
				if (opRule == null)
					return;

				if (opRule.WallOpeningOrthogonal == value)
					return;

				opRule.WallOpeningOrthogonal = value;

				RulesViewModel.SetModifiedFlag();

				RaisePropertyChanged();
			}
		}

		#endregion

		#region PipingDiameter

		public DisplayNumericEvaluator DisplayPipingDiameterEvaluator
		{
			get => displayPipingDiameterEvaluator;
			set
			{
				if (!Set(ref displayPipingDiameterEvaluator, value))
					return;

				// Choosing None resets the value to 0 and disables its input, while any other
				// evaluator enables it. Every actual change marks the rules modified.
				if (displayPipingDiameterEvaluator == DisplayNumericEvaluator.None)
				{
					PipingDiameterValue = 0;
					PipingDiameterValueEnabled = false;
				}
				else
				{
					PipingDiameterValueEnabled = true;
				}

				RulesViewModel.SetModifiedFlag();
			}
		}

		public int PipingDiameterValue
		{
			get => pipingDiameterValue;
			set
			{
				if (!Set(ref pipingDiameterValue, value))
					return;

				RulesViewModel.SetModifiedFlag();
			}
		}

		public bool PipingDiameterValueEnabled
		{
			get => pipingDiameterValueEnabled;
			// Pure UI state, so the rules are not marked modified.
			set => Set(ref pipingDiameterValueEnabled, value);
		}

		#endregion

		#region RuleRecords

		public ObservableCollection<object> RuleRecords => ruleRecords;

		public IList<IList<IRuleRecord>> IdenticalRecords => identicalRecords;

		public IList<IList<IRuleRecord>> OverlappedRecords => overlappedRecords;

		public object CurrentRecord
		{
			get
			{
				// Returns null for any index outside the collection, e.g. currentIndex 3 with 3
				// records.
				if (currentIndex < 0)
					return null;
				if (RuleRecords.Count <= currentIndex)
					return null;

				return RuleRecords[currentIndex];
			}
		}

		public int CurrentIndex
		{
			get => currentIndex;
			set => Set(ref currentIndex, value);
		}

		#endregion

		#endregion

		#region Methods

		#region RefreshRecords

		public void RefreshRecords()
		{
			if (Rule == null)
				return;

			// The existing criterion object is reused and mutated, or a new one is created. For
			// example, Greater with 50 yields Evaluator Greater and Value 50, while None replaces
			// the whole criterion with null.
			var pipingCriterion = Rule.PipingCriterion ?? new PipingCriterion();
			pipingCriterion.Value = PipingDiameterValue;
			switch (DisplayPipingDiameterEvaluator)
			{
				case DisplayNumericEvaluator.None:
					pipingCriterion = null;
					break;
				case DisplayNumericEvaluator.Equals:
					pipingCriterion.Evaluator = NumericEvaluator.Equals;
					break;
				case DisplayNumericEvaluator.Greater:
					pipingCriterion.Evaluator = NumericEvaluator.Greater;
					break;
				case DisplayNumericEvaluator.GreaterOrEqual:
					pipingCriterion.Evaluator = NumericEvaluator.GreaterOrEqual;
					break;
				case DisplayNumericEvaluator.Less:
					pipingCriterion.Evaluator = NumericEvaluator.Less;
					break;
				case DisplayNumericEvaluator.LessOrEqual:
					pipingCriterion.Evaluator = NumericEvaluator.LessOrEqual;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(DisplayPipingDiameterEvaluator));
			}
			Rule.PipingCriterion = pipingCriterion;

			// The rule's records are replaced wholesale, in the order currently shown.
			Rule.Records.Clear();
			foreach (var ruleRecord in RuleRecords)
			{
				var record = (IRuleRecord)ruleRecord;
				Rule.Add(record);
			}
		}

		#endregion

		#region InitFromRule

		public void InitFromRule(IRule rule)
		{
			Rule = rule;

			RuleRecords.Clear();
			if (Rule == null)
				return;

			foreach (var ruleRecord in Rule.Records)
			{
				// A mismatched record throws after earlier records were already added to
				// RuleRecords, and the piping fields stay unchanged.
				if (!Rule.IsRecordTypeMatch(ruleRecord))
					throw ExceptionHelper.ArgumentWrongType("record");

				RuleRecords.Add(ruleRecord);
			}

			var pipingCriterion = Rule.PipingCriterion;
			if (pipingCriterion == null)
			{
				// Backing fields are set directly so loading does not mark the rules modified; the
				// property-change notifications are raised by hand below.
				displayPipingDiameterEvaluator = DisplayNumericEvaluator.None;
				pipingDiameterValue = 0;
				pipingDiameterValueEnabled = false;
			}
			else
			{
				displayPipingDiameterEvaluator = GetDisplayPipingDiameterEvaluator(pipingCriterion.Evaluator);
				pipingDiameterValue = pipingCriterion.Value;
				pipingDiameterValueEnabled = true;
			}
			RaisePropertyChanged(nameof(DisplayPipingDiameterEvaluator));
			RaisePropertyChanged(nameof(PipingDiameterValue));
			RaisePropertyChanged(nameof(PipingDiameterValueEnabled));
			RaisePropertyChanged(nameof(Insulation));
			RaisePropertyChanged(nameof(WallOpeningOrthogonal));

			// Marks duplicates and invalid kinds among the freshly loaded records.
			Messenger.Default.Send<object>(null, "ResetMarkRecords");
		}

		#endregion

		#region AddRecord

		public RelayCommand AddRecordCmd => addRecordCmd;

		protected virtual void AddRecord()
		{
			// Inserts after the selection, or appends when nothing is selected. With 4 records,
			// index 1 gives pos 2 and index -1 gives pos 4. Unlike copy and delete, this does not
			// call SetModifiedFlag.
			var pos = currentIndex < 0 ? RuleRecords.Count : currentIndex + 1;
			var emptyRecord = Rule.CreateEmptyRecord();
			RuleRecords.Insert(pos, emptyRecord);

			Messenger.Default.Send<object>(null, "ResetMarkRecords");
			// "NewRecord" carries the insert position to its listeners.
			Messenger.Default.Send(new NotificationMessage<int>(this, pos, "NewRecord"));
		}

		protected virtual bool CanAddRecord()
		{
			return Rule != null;
		}

		#endregion

		#region ResetMarkRecords

		// ReSharper disable once IdentifierTypo
		private bool ExistsIn(IList<IList<IRuleRecord>> lst, IRuleRecord record)
		{
			foreach (var lst2 in lst)
				if (lst2.Contains(record))
					return true;

			return false;
		}

		public void ResetMarkRecords(object obj)
		{
			var list = RuleRecords.Cast<IRuleRecord>().ToList();
			// Clears nothing itself; it passes the shared IdenticalRecords list to be filled.
			RuleBase.GetIdenticalRecords(list, IdenticalRecords);

			foreach (var record in list)
			{
				// The repetitive message is set for a record found in any identical group and
				// cleared to null otherwise; IsValid's out message becomes the kind-invalid
				// message.
				record.ErrorInfo.RepetitiveMessage = ExistsIn(IdenticalRecords, record) ? "规则条目重复，保存时只会保留一个。" : null;
				record.IsValid(out var message);
				record.ErrorInfo.KindInvalidMessage = message;
			}

			// Sent once, after every record's messages are updated.
			Messenger.Default.Send<object>(null, "MarkRecords");
		}

		#endregion

		#region GetDisplayPipingDiameterEvaluator

		private DisplayNumericEvaluator GetDisplayPipingDiameterEvaluator(NumericEvaluator evaluator)
		{
			// Inverse of the mapping in RefreshRecords. None has no counterpart because
			// InitFromRule handles a null criterion before calling this.
			switch (evaluator)
			{
				case NumericEvaluator.Equals:
					return DisplayNumericEvaluator.Equals;
				case NumericEvaluator.Greater:
					return DisplayNumericEvaluator.Greater;
				case NumericEvaluator.GreaterOrEqual:
					return DisplayNumericEvaluator.GreaterOrEqual;
				case NumericEvaluator.Less:
					return DisplayNumericEvaluator.Less;
				case NumericEvaluator.LessOrEqual:
					return DisplayNumericEvaluator.LessOrEqual;
				default:
					throw new ArgumentOutOfRangeException(nameof(evaluator));
			}
		}

		#endregion

		#region CopyRecord

		public RelayCommand CopyRecordCmd => copyRecordCmd;

		protected virtual void CopyRecord()
		{
			// dynamic lets Clone(false) bind at runtime on the concrete record type; the result
			// must convert to IRuleRecord or a runtime error is thrown.
			dynamic current = CurrentRecord;
			if (current == null)
				return;

			// The copy lands directly after the original.
			var pos = currentIndex + 1;
			IRuleRecord record = current.Clone(false);
			RuleRecords.Insert(pos, record);

			RulesViewModel.SetModifiedFlag();

			Messenger.Default.Send<object>(null, "ResetMarkRecords");
			Messenger.Default.Send(new NotificationMessage<int>(this, pos, "NewRecord"));
		}

		#endregion

		#region DeleteRecord

		public RelayCommand DeleteRecordCmd => deleteRecordCmd;

		public void DeleteRecord()
		{
			if (currentIndex < 0)
				return;

			if (currentIndex >= RuleRecords.Count)
				return;

			var oldIndex = currentIndex;
			RuleRecords.RemoveAt(currentIndex);

			RulesViewModel.SetModifiedFlag();

			Messenger.Default.Send<object>(null, "ResetMarkRecords");

			// Keeps the same position selected, which now holds the next record. If the last
			// record was removed, the new last one is selected: deleting index 2 of 3 gives index
			// 1, and an emptied collection gives -1.
			if (RuleRecords.Count > oldIndex)
				CurrentIndex = oldIndex;
			else if (RuleRecords.Count <= oldIndex)
				CurrentIndex = RuleRecords.Count - 1;
		}

		#endregion

		#region MoveUpRecord

		public RelayCommand MoveUpRecordCmd => moveUpRecordCmd;

		private void MoveUpRecord()
		{
			if (CurrentRecord == null)
				return;

			var curIndex = CurrentIndex;
			// CanMoveUpRecord guarantees curIndex > 0. CurrentIndex is updated afterwards so the
			// selection follows the moved record.
			RuleRecords.Move(curIndex, curIndex - 1);

			RulesViewModel.SetModifiedFlag();

			CurrentIndex = curIndex - 1;
		}

		private bool CanMoveUpRecord()
		{
			return CurrentIndex > 0;
		}

		#endregion

		#region MoveDownRecord

		public RelayCommand MoveDownRecordCmd => moveDownRecordCmd;

		private void MoveDownRecord()
		{
			if (CurrentRecord == null)
				return;

			var curIndex = CurrentIndex;
			RuleRecords.Move(curIndex, curIndex + 1);

			RulesViewModel.SetModifiedFlag();

			CurrentIndex = curIndex + 1;
		}

		private bool CanMoveDownRecord()
		{
			// With 3 records, index 2 cannot move down and -1 is excluded.
			return CurrentIndex >= 0 && CurrentIndex < RuleRecords.Count - 1;
		}

		#endregion

		#region ModifyKind

		private void ModifyKind(KindRank kindRank)
		{
			var rule = Rule;
			if (rule == null)
				return;

			// dynamic lets Kind1 and Kind2 be read and written on any record type.
			dynamic record = CurrentRecord;
			if (record == null)
				return;

			var data = new KindData
			{
				RuleType = rule.RuleType,
				KindRank = kindRank,
				Kind = kindRank == KindRank.Primary ? record.Kind1 : record.Kind2
			};
			// Null means the dialog was cancelled, and nothing changes.
			var kind = ModifyKind(data);
			if (kind == null)
				return;

			switch (data.KindRank)
			{
				case KindRank.Primary:
					if (!record.Kind1.Equals(kind))
					{
						record.Kind1 = kind;
						RulesViewModel.SetModifiedFlag();
					}
					break;
				case KindRank.Secondary:
					if (!record.Kind2.Equals(kind))
					{
						record.Kind2 = kind;

						// For opening records, the chosen family is cleared along with its symbol
						// when it is not among the pipe families for the record's pipe types.
						var opRecord = record as OpeningRuleRecord;
						if (opRecord != null)
						{
							var familyCtrlVm = Singleton<ViewModelLocator>.Instance.Families;
							var pipeTypes = opRecord.GetPipeTypes();
							var pipeFamilies = familyCtrlVm.GetPipeFamilies(pipeTypes);
							if (!pipeFamilies.Contains(opRecord.FamilyName))
							{
								opRecord.FamilyName = null;
								opRecord.SymbolName = null;
							}
						}

						RulesViewModel.SetModifiedFlag();
					}
					break;
				default:
					// Only Primary and Secondary ranks are handled.
					throw new NotSupportedException(nameof(KindRank));
			}

			Messenger.Default.Send<object>(null, "ResetMarkRecords");
		}

		private IKind ModifyKind(KindData kindData)
		{
			kindData.AssertNotNull(nameof(kindData));

			var vm = new SelectKindWindowViewModel(kindData);
			var value = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, vm);
			// The dialog edits kindData.Kind in place, and it is returned only on an explicit true
			// result.
			return value == true ? kindData.Kind : null;
		}

		#endregion

		#region Clear

		public void Clear()
		{
			RuleRecords.Clear();
			Rule = null;
			// Resets to no rule and no selection; the rule's own record list is left untouched.
			CurrentIndex = -1;
		}

		#endregion

		#region Cleanup

		public override void Cleanup()
		{
			// Stops the static default messenger from delivering "ModifyKind" and
			// "ResetMarkRecords" to this instance.
			Messenger.Default.Unregister(this);

			Clear();

			base.Cleanup();
		}

		#endregion

		#region CanCopyRecord

		private bool CanCopyRecord()
		{
			// Enables copy and delete for any non-negative index; CopyRecord and DeleteRecord
			// recheck the upper bound themselves.
			return CurrentIndex >= 0;
		}

		#endregion

		#region CanDeleteRecord

		private bool CanDeleteRecord()
		{
			return CurrentIndex >= 0;
		}

		#endregion

		#endregion
	}
}
