/*
 * Holds the user's choices for generating openings and turns them into an OpeningRule. The
 * constructor copies the shared host categories minus structural columns, and turns on insulation,
 * orthogonal wall openings and fitting openings. It also seeds default family names, without
 * symbol names, for four species. Family and symbol names are stored per OpeningSpecies as pairs
 * in one dictionary and read or written through public wrappers over private static helpers.
 * CreateRule emits rule records for every host category and every species whose pair is complete,
 * adding accessory, fitting and terminal records only when FittingOpening is true.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Detection
{
    /// <summary>
    /// 创建开槽的数据模型。
    /// </summary>
    public class CreateOpeningModel
    {
        /// <summary>
        /// Categories of elements that can receive an opening. CreateRule repeats its whole set of
        /// species records once per entry.
        /// </summary>
        private readonly ISet<BuiltInCategory> _hostCategories = new HashSet<BuiltInCategory>();
        // 用来设置默认的族名和族类型名称。
        private readonly IDictionary<OpeningSpecies, Pair<string, string>> _defaultSpeciesFamilies = new Dictionary<OpeningSpecies, Pair<string, string>>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CreateOpeningModel()
        {
            // Copied into this instance's own HashSet, so removing structural columns below leaves
            // OpeningUtil.HostCategories unchanged.
            foreach (var elecCat in OpeningUtil.HostCategories)
            {
                this.HostCategories.Add(elecCat);
            }
            // 删除结构柱分类。
            this.HostCategories.Remove(BuiltInCategory.OST_StructuralColumns);

            // These defaults feed CreateRule. Insulation and WallOpeningOrthogonal are copied onto
            // the rule, while FittingOpening decides whether the extra fitting records are added.
            // IsCreateByRule keeps its default of false.
            this.Insulation = true;
            this.WallOpeningOrthogonal = true;
            this.FittingOpening = true;

            this.SetupDefaultFamilyName();
        }
        /// <summary>
        /// 设置各类型开洞口开槽的默认族名称。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetupDefaultFamilyName()
        {
            var sf = this.DefaultSpeciesFamilies;

            // Dictionary.Add throws on a repeated key, so this seeding only works on the empty
            // dictionary the constructor provides. Every symbol name starts as null, so CreateRule
            // skips these species until SetDefaultSymbolName supplies one. Conduit has no entry at
            // all and is skipped until both of its names are set.
            sf.Add(OpeningSpecies.RectDuct, Pair.Create<string, string>("矩形风管套管-带密闭肋", null));
            sf.Add(OpeningSpecies.RoundDuct, Pair.Create<string, string>("圆形风管套管-带密闭肋", null));
            sf.Add(OpeningSpecies.Pipe, Pair.Create<string, string>("钢套管", null));
            sf.Add(OpeningSpecies.CableTray, Pair.Create<string, string>("防火板防火封堵", null));
        }
        /// <summary>
        /// 宿主分类集。
        /// </summary>
        public ISet<BuiltInCategory> HostCategories
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The live set is returned, so callers can add or remove host categories before
                // calling CreateRule.
                return this._hostCategories;
            }
        }

        private IDictionary<OpeningSpecies, Pair<string, string>> DefaultSpeciesFamilies
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this._defaultSpeciesFamilies; }
        }

        /// <summary>
        /// 是否可以创建开槽规则。
        /// </summary>
        public bool IsCreateByRule { get; set; }
        /// <summary>
        /// 默认绝热。
        /// </summary>
        public bool Insulation { get; set; }
        /// <summary>
        /// 墙上开洞口时默认垂直。
        /// </summary>
        public bool WallOpeningOrthogonal { get; set; }
        /// <summary>
        /// 管道配件开洞口。
        /// </summary>
        public bool FittingOpening { get; set; }

        /// <summary>
        /// 检查指定 <see cref="OpeningSpecies"/> 的默认族名和族类型名称都已经设置。
        /// </summary>
        /// <param name="species"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsDefaultFamilyOrSymbolNotEmpty(OpeningSpecies species)
        {
            return IsDefaultFamilyOrSymbolNotEmpty(this.DefaultSpeciesFamilies, species);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsDefaultFamilyOrSymbolNotEmpty(IDictionary<OpeningSpecies, Pair<string, string>> speciesFamilies, OpeningSpecies species)
        {
            Pair<string, string> p = GetDefaultFamilySymbolPair(speciesFamilies, species);
            // A species with no entry yields the default pair, whose two names are both null.
            return !p.IsAnyNull();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Pair<string, string> GetDefaultFamilySymbolPair(IDictionary<OpeningSpecies, Pair<string, string>> speciesFamilies, OpeningSpecies species)
        {
            // Only None is rejected. Any other species missing from the dictionary returns the
            // default pair instead of throwing.
            if (species == OpeningSpecies.None)
            {
                throw ExceptionHelper.ArgumentOutOfRange("species", species);
            }

            // The Boolean result is ignored, because on a miss the out value is already the
            // default pair.
            speciesFamilies.TryGetValue(species, out var pair);

            return pair;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Pair<string, string> GetDefaultFamilySymbolPair(OpeningSpecies species)
        {
            return GetDefaultFamilySymbolPair(this.DefaultSpeciesFamilies, species);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDefaultFamilyName(OpeningSpecies species)
        {
            return GetDefaultFamilyName(this.DefaultSpeciesFamilies, species);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetDefaultFamilyName(IDictionary<OpeningSpecies, Pair<string, string>> speciesFamilies, OpeningSpecies species)
        {
            // Returns null for a species that has no entry.
            return GetDefaultFamilySymbolPair(speciesFamilies, species).First;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDefaultFamilyName(OpeningSpecies species, string familyName)
        {
            SetDefaultFamilyName(this.DefaultSpeciesFamilies, species, familyName);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SetDefaultFamilyName(IDictionary<OpeningSpecies, Pair<string, string>> speciesFamilies, OpeningSpecies species, string familyName)
        {
            // Pairs are replaced as a whole rather than edited, and the existing symbol name is
            // carried into the new pair.
            if (speciesFamilies.ContainsKey(species))
            {
                Pair<string, string> pair = speciesFamilies[species];
                speciesFamilies[species] = Pair.Create(familyName, pair.Second);
            }
            else
            {
                speciesFamilies[species] = Pair.Create<string, string>(familyName, null);
            }

            // Clearing the family name also clears the symbol name. Example: ("A", "B") set to an
            // empty family name becomes ("", "B") and then ("", null).
            if (string.IsNullOrEmpty(familyName))
            {
                SetDefaultSymbolName(speciesFamilies, species, null);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDefaultSymbolName(OpeningSpecies species)
        {
            return GetDefaultSymbolName(this.DefaultSpeciesFamilies, species);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDefaultSymbolName(OpeningSpecies species, string symbolName)
        {
            SetDefaultSymbolName(this.DefaultSpeciesFamilies, species, symbolName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetDefaultSymbolName(IDictionary<OpeningSpecies, Pair<string, string>> speciesFamilies, OpeningSpecies species)
        {
            return GetDefaultFamilySymbolPair(speciesFamilies, species).Second;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SetDefaultSymbolName(IDictionary<OpeningSpecies, Pair<string, string>> speciesFamilies, OpeningSpecies species, string symbolName)
        {
            speciesFamilies.AssertNotNull("pipeFamilies");

            // A species without an entry gets a pair with a null family name. It stays excluded
            // from CreateRule until a family name is also set.
            if (speciesFamilies.ContainsKey(species))
            {
                Pair<string, string> pair = speciesFamilies[species];
                speciesFamilies[species] = Pair.Create(pair.First, symbolName);
            }
            else
            {
                speciesFamilies[species] = Pair.Create<string, string>(null, symbolName);
            }
        }
        /// <summary>
        /// 创建生成洞口的规则。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public OpeningRule CreateRule()
        {
            // Starts from a temporary rule supplied by RuleManager. Only the Insulation and
            // WallOpeningOrthogonal flags are copied onto it.
            OpeningRule rule = RuleManager.CreateOpeningTempRule();

            rule.Insulation = this.Insulation;
            rule.WallOpeningOrthogonal = this.WallOpeningOrthogonal;

            // Every host category is combined with every eligible species, so the record count is
            // the host count times the records per species. Example: three host categories, only
            // Pipe eligible and FittingOpening false give three records.
            foreach (var elecCategory in this.HostCategories)
            {
                // 矩形风管。
                OpeningSpecies species = OpeningSpecies.RectDuct;
                // Rectangular ducts give two records per host (rectangular and oval duct filters),
                // or five when the accessory, fitting and terminal filters are added.
                if (this.IsDefaultFamilyOrSymbolNotEmpty(species))
                {
                    Pair<string, string> pair = this.GetDefaultFamilySymbolPair(species);
                    OpeningRuleRecord temp = null;

                    // 对同一个宿主类型，风管规则都是可以共用的。
                    temp = new OpeningRuleRecord
                    {
                        Kind1 = new CategoryKind(elecCategory),
                        Kind2 = new FilterKind(Locale.FilterName.RectDuct, true),
                        FamilyName = pair.First,
                        SymbolName = pair.Second,
                    };
                    rule.Add(temp);
                    // Oval ducts reuse the rectangular duct family and symbol names. The round
                    // duct species below does not cover them.
                    temp = new OpeningRuleRecord
                    {
                        Kind1 = new CategoryKind(elecCategory),
                        Kind2 = new FilterKind(Locale.FilterName.OvalDuct, true),
                        FamilyName = pair.First,
                        SymbolName = pair.Second,
                    };
                    rule.Add(temp);

                    // These three filter records use the same family pair as the duct itself.
                    if (this.FittingOpening)
                    {
                        temp = new OpeningRuleRecord
                        {
                            Kind1 = new CategoryKind(elecCategory),
                            Kind2 = new FilterKind(Locale.FilterName.RectDuctAccessory, true),
                            FamilyName = pair.First,
                            SymbolName = pair.Second,
                        };
                        rule.Add(temp);
                        temp = new OpeningRuleRecord
                        {
                            Kind1 = new CategoryKind(elecCategory),
                            Kind2 = new FilterKind(Locale.FilterName.RectDuctFitting, true),
                            FamilyName = pair.First,
                            SymbolName = pair.Second,
                        };
                        rule.Add(temp);
                        temp = new OpeningRuleRecord
                        {
                            Kind1 = new CategoryKind(elecCategory),
                            Kind2 = new FilterKind(Locale.FilterName.RectDuctTerminal, true),
                            FamilyName = pair.First,
                            SymbolName = pair.Second,
                        };
                        rule.Add(temp);
                    }
                }

                // 圆形风管。
                species = OpeningSpecies.RoundDuct;
                // Round ducts give one record per host, or four with their accessory, fitting and
                // terminal filters.
                if (this.IsDefaultFamilyOrSymbolNotEmpty(species))
                {
                    Pair<string, string> pair = this.GetDefaultFamilySymbolPair(species);
                    OpeningRuleRecord temp = null;

                    // 对同一个宿主类型，风管规则都是可以共用的。
                    temp = new OpeningRuleRecord
                    {
                        Kind1 = new CategoryKind(elecCategory),
                        Kind2 = new FilterKind(Locale.FilterName.RoundDuct, true),
                        FamilyName = pair.First,
                        SymbolName = pair.Second,
                    };
                    rule.Add(temp);

                    if (this.FittingOpening)
                    {
                        temp = new OpeningRuleRecord
                        {
                            Kind1 = new CategoryKind(elecCategory),
                            Kind2 = new FilterKind(Locale.FilterName.RoundDuctAccessory, true),
                            FamilyName = pair.First,
                            SymbolName = pair.Second,
                        };
                        rule.Add(temp);
                        temp = new OpeningRuleRecord
                        {
                            Kind1 = new CategoryKind(elecCategory),
                            Kind2 = new FilterKind(Locale.FilterName.RoundDuctFitting, true),
                            FamilyName = pair.First,
                            SymbolName = pair.Second,
                        };
                        rule.Add(temp);
                        temp = new OpeningRuleRecord
                        {
                            Kind1 = new CategoryKind(elecCategory),
                            Kind2 = new FilterKind(Locale.FilterName.RoundDuctTerminal, true),
                            FamilyName = pair.First,
                            SymbolName = pair.Second,
                        };
                        rule.Add(temp);
                    }
                }

                // 管道。
                species = OpeningSpecies.Pipe;
                if (this.IsDefaultFamilyOrSymbolNotEmpty(species))
                {
                    Pair<string, string> pair = this.GetDefaultFamilySymbolPair(species);
                    OpeningRuleRecord temp = null;

                    // Pipes are matched by category rather than by a named filter, so every
                    // element in the pipe curve category qualifies.
                    temp = new OpeningRuleRecord
                    {
                        Kind1 = new CategoryKind(elecCategory),
                        Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves),
                        FamilyName = pair.First,
                        SymbolName = pair.Second,
                    };
                    rule.Add(temp);

                    if (this.FittingOpening)
                    {
                        // The fitting categories for the pipe type come from OpeningConfig, and
                        // one record is added per category, so the count follows that set.
                        ISet<BuiltInCategory> connectedFittingCategories = OpeningConfig.GetFittingBuiltInCategories(OpeningPipeType.Pipe);

                        foreach (var cat in connectedFittingCategories)
                        {
                            temp = new OpeningRuleRecord
                            {
                                Kind1 = new CategoryKind(elecCategory),
                                Kind2 = new CategoryKind(cat),
                                FamilyName = pair.First,
                                SymbolName = pair.Second,
                            };
                            rule.Add(temp);
                        }
                    }
                }

                // 线槽。
                species = OpeningSpecies.CableTray;
                // Cable trays follow the same pattern as pipes: one category record plus one
                // record per fitting category from OpeningConfig.
                if (this.IsDefaultFamilyOrSymbolNotEmpty(species))
                {
                    Pair<string, string> pair = this.GetDefaultFamilySymbolPair(species);
                    OpeningRuleRecord temp = null;

                    temp = new OpeningRuleRecord
                    {
                        Kind1 = new CategoryKind(elecCategory),
                        Kind2 = new CategoryKind(BuiltInCategory.OST_CableTray),
                        FamilyName = pair.First,
                        SymbolName = pair.Second,
                    };
                    rule.Add(temp);

                    if (this.FittingOpening)
                    {
                        ISet<BuiltInCategory> connectedFittingCategories = OpeningConfig.GetFittingBuiltInCategories(OpeningPipeType.CableTray);

                        foreach (var cat in connectedFittingCategories)
                        {
                            temp = new OpeningRuleRecord
                            {
                                Kind1 = new CategoryKind(elecCategory),
                                Kind2 = new CategoryKind(cat),
                                FamilyName = pair.First,
                                SymbolName = pair.Second,
                            };
                            rule.Add(temp);
                        }
                    }
                }
                // 电气导管。
                species = OpeningSpecies.Conduit;
                // Conduit has no seeded entry, so this branch runs only after both its family and
                // symbol names have been set through the public setters.
                if (this.IsDefaultFamilyOrSymbolNotEmpty(species))
                {
                    Pair<string, string> pair = this.GetDefaultFamilySymbolPair(species);
                    OpeningRuleRecord temp = null;

                    temp = new OpeningRuleRecord
                    {
                        Kind1 = new CategoryKind(elecCategory),
                        Kind2 = new CategoryKind(BuiltInCategory.OST_Conduit),
                        FamilyName = pair.First,
                        SymbolName = pair.Second,
                    };
                    rule.Add(temp);

                    if (this.FittingOpening)
                    {
                        ISet<BuiltInCategory> connectedFittingCategories = OpeningConfig.GetFittingBuiltInCategories(OpeningPipeType.Conduit);

                        foreach (var cat in connectedFittingCategories)
                        {
                            temp = new OpeningRuleRecord
                            {
                                Kind1 = new CategoryKind(elecCategory),
                                Kind2 = new CategoryKind(cat),
                                FamilyName = pair.First,
                                SymbolName = pair.Second,
                            };
                            rule.Add(temp);
                        }
                    }
                }
            }

            // For each host, records were added in species order: RectDuct, RoundDuct, Pipe,
            // CableTray, then Conduit.
            return rule;
        }
    }
}
