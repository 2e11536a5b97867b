/*
 * A view model that lets the user pick a family name shared by all the pipe types in PipeTypes,
 * then lists the type names of that family. FamilyNames is recomputed on every read by
 * intersecting the family names configured for each pipe type. Setting FamilyName reloads
 * SymbolNames from the chosen family's file and selects the first entry. The clear command sets
 * FamilyName to null, which also empties SymbolNames.
 */
using Common.Collections;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using RevitCommon;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using OpeningFamily = Detection.OpeningFamily;
using OpeningPipeType = Detection.OpeningPipeType;
using OpeningConfig = Detection.OpeningConfig;

namespace MainUi.Detection
{
    public class FamiliesCtrlViewModel : ViewModelBase
    {
        public FamiliesCtrlViewModel()
        {
            pipeTypes = new List<OpeningPipeType>();
            symbolNames = new ObservableCollection<string>();

            // CanClearFamily is the command's predicate, so clearing is allowed only while a
            // family is chosen and has at least one type name.
            clearFamilyCmd = new RelayCommand(ClearFamily, CanClearFamily);
        }

        /// <summary>
        /// 获取管道类型集合
        /// </summary>
        public IList<OpeningPipeType> PipeTypes => pipeTypes;
        /// <summary>
        /// The list is created empty and never replaced; callers fill it through PipeTypes.
        /// </summary>
        private readonly IList<OpeningPipeType> pipeTypes;

        /// <summary>
        /// 获取族名称集合
        /// </summary>
        public IList<string> FamilyNames => this.GetPipeFamilies(this.PipeTypes);

        /// <summary>
        /// 获取或设置族名称
        /// </summary>
        public string FamilyName
        {
            get => familyName;
            set
            {
                // ResetSymbolNames runs after Set on every assignment, even when the value is
                // unchanged, so it always reads the new name.
                this.Set(ref familyName, value, nameof(FamilyName));
                this.ResetSymbolNames();
            }
        }
        private string familyName;

        /// <summary>
        /// 获取类型名称集合
        /// </summary>
        public ObservableCollection<string> SymbolNames => symbolNames;
        private readonly ObservableCollection<string> symbolNames;

        /// <summary>
        /// 获取或设置类型名称
        /// </summary>
        public string SymbolName
        {
            get => symbolName;
            set => this.Set(ref symbolName, value, nameof(SymbolName));
        }
        private string symbolName;

        /// <summary>
        /// 获取清除族值命令
        /// </summary>
        public RelayCommand ClearFamilyCmd => clearFamilyCmd;
        private readonly RelayCommand clearFamilyCmd;

        /// <summary>
        /// 清除族
        /// </summary>
        public void ClearFamily() => this.FamilyName = null;

        /// <summary>
        /// 获取一个值，指示是否允许清除族
        /// </summary>
        public bool CanClearFamily() =>
            !string.IsNullOrEmpty(this.FamilyName) &&
            this.SymbolNames.Any();

        /// <summary>
        /// 获取开洞族名称
        /// </summary>
        public IList<string> GetPipeFamilies(IEnumerable<OpeningPipeType> pipeTypes)
        {
            // Builds one set per pipe type; duplicate names within a type collapse into one.
            var familyNameSets = new List<ISet<string>>();
            foreach (var pipeType in pipeTypes)
            {
                var familyNames = OpeningConfig.GetFamilies(pipeType)
                                               .Select(a => a.FamilyName);
                var familyNameSet = new HashSet<string>();
                familyNameSet.AddRange(familyNames);
                familyNameSets.Add(familyNameSet);
            }

            // The first set becomes the accumulator and is narrowed in place by each later set, so
            // only names that every pipe type offers remain; for example, {A,B,C} and {B,C,D} give
            // {B,C}.
            ISet<string> familyNameSets2 = null;
            foreach (var item in familyNameSets)
            {
                if (familyNameSets2 == null)
                {
                    familyNameSets2 = item;
                    continue;
                }

                familyNameSets2.IntersectWith(item);
            }

            // A null here means no pipe types were given, so an empty list is returned.
            if (familyNameSets2 != null)
            {
                return familyNameSets2.ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// 重置类型名称
        /// </summary>
        public void ResetSymbolNames()
        {
            // With no family chosen, for example after ClearFamily, the type list is emptied and
            // SymbolName keeps its last value.
            if (string.IsNullOrEmpty(this.FamilyName))
            {
                this.SymbolNames.Clear();
                return;
            }

            var family = OpeningConfig.GetFamily(this.PipeTypes, this.FamilyName);
            // A name not found for the current pipe types also empties the list.
            if (family == null)
            {
                this.SymbolNames.Clear();
                return;
            }

            var familyFile = family.GetFullPath();
            var symbolNames = Workspace.App.GetSymbolNames(familyFile);
            this.SymbolNames.Clear();
            this.SymbolNames.AddRange(symbolNames);
            // Selects the first type, or null when the file yields none.
            this.SymbolName = symbolNames.FirstOrDefault();
        }
    }
}
