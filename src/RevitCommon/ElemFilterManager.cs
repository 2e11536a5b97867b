/*
 * Builds checkable trees for a selection UI from wrapped Revit elements and from views. Each
 * Create method starts a fresh root and walks the input once. When a child with the same name
 * already exists it is reused, so repeated names collapse into one branch. Element trees end in
 * name-matching filter nodes (level, or category, family and symbol) under a named result group.
 * The view tree groups views by their view family type name, and GetViewFamilyName with the
 * ViewFinFamily set decides which views are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    public static class ElemFilterManager
    {
        /// <summary>
        /// Produces root &gt; group named name &gt; one LevelFilter per distinct non-empty level
        /// name, in first-seen order. For levels "L1", "L1", "" and "L2" the group gets two
        /// children, L1 and L2: the empty name is dropped and the second L1 is caught by
        /// ExistsChild. An empty collection still yields root holding one empty group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ResultGroupFilter CreateResultLevelFilter([NotNull] ICollection<ElemWrap> elems,
                                                                string name)
        {
            elems.AssertNotNull(nameof(elems));

            var root = new ResultGroupFilter("root");

            var levelGp = new ResultGroupFilter(name);
            elems.ForEach(elemWrap =>
                          {
                              // Elements without a level name contribute no node.
                              if (elemWrap.LevelName.IsNullOrEmpty())
                              {
                                  return;
                              }
                              // The lookup by name keeps each level only once in the group.
                              if (levelGp.ExistsChild(elemWrap.LevelName))
                              {
                                  return;
                              }
                              var levelFilter = new LevelFilter(elemWrap.LevelName);
                              levelGp.Add(levelFilter);
                          });


            root.Add(levelGp);

            return root;
        }

        /// <summary>
        /// Produces root &gt; group named name &gt; category &gt; family &gt; symbol, creating a
        /// node only when GetChild finds no child of that name under its parent. Elements that
        /// share a category and family merge into one branch. For example, two door elements of
        /// family Single with symbols 36 and 40 give one category node, one family node and two
        /// symbol nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ResultGroupFilter CreateResultNormalFilter([NotNull] ICollection<ElemWrap> elems,
                                                                 string name)
        {
            elems.AssertNotNull(nameof(elems));

            var root = new ResultGroupFilter("root");

            var resultFilter = new ResultGroupFilter(name);
            elems.ForEach(elemWrap =>
                          {
                              string category = elemWrap.CategoryName;
                              TreeViewElement treeViewElement = resultFilter.GetChild(category);

                              if (treeViewElement == null)
                              {
                                  treeViewElement = new CategoryFilter(category);
                                  resultFilter.Add(treeViewElement);
                              }

                              string family = elemWrap.FamilyName;
                              // The family lookup is scoped to the category node, so the same
                              // family name under two categories gives two separate family nodes.
                              TreeViewElement treeViewElement2 = treeViewElement.GetChild(family);

                              if (treeViewElement2 == null)
                              {
                                  treeViewElement2 = new FamilyFilter(family);
                                  treeViewElement.Add(treeViewElement2);
                              }

                              string symbol = elemWrap.SymbolName;
                              TreeViewElement treeViewElement3 = treeViewElement2.GetChild(symbol);

                              if (treeViewElement3 == null)
                              {
                                  treeViewElement3 = new SymbolFilter(symbol);
                                  treeViewElement2.Add(treeViewElement3);
                              }
                          });

            root.Add(resultFilter);

            return root;
        }

        /// <summary>
        /// Returns an unchecked root whose children are one group node per view family type name,
        /// each holding a leaf per view in input order. Views whose family name comes back null or
        /// blank are skipped. Leaves are not deduplicated, so two views with the same name both
        /// appear.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ViewGroupNodeElement CreateViewFilter([NotNull] ICollection<View> elems)
        {
            elems.AssertNotNull(nameof(elems));

            var root = new ViewGroupNodeElement("root")
                       {
                           IsChecked = false
                       };

            elems.ForEach(view =>
                          {
                              string family = GetViewFamilyName(view);
                              if (family.IsNullOrWhiteSpace())
                              {
                                  return;
                              }

                              TreeViewElement child = root.GetChild(family);

                              if (child == null)
                              {
                                  child = new ViewGroupNodeElement(family);
                                  root.Add(child);
                              }

                              // The leaf keeps the View itself, which is what
                              // ViewGroupNodeElement.GetSelectedViews later hands back.
                              string name = view.Name;
                              var viewNodeElement = new ViewNodeElement(name, view);
                              child.Add(viewNodeElement);
                          });


            return root;
        }

        /// <summary>
        /// Resolves the view's type to a ViewFamilyType and returns its family name. It returns
        /// null when the type id is not valid, when the type is not a ViewFamilyType, or when its
        /// ViewFamily is in ViewFinFamily. CreateViewFilter treats null as "leave this view out".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetViewFamilyName([NotNull] View view)
        {
            view.AssertNotNull(nameof(view));

            ElementId typeId = view.GetTypeId();

            if (!typeId.IsValid())
            {
                return null;
            }

            var viewFamilyType = view.Document.GetElement(typeId) as ViewFamilyType;

            if (viewFamilyType == null)
            {
                return null;
            }

            if (ViewFinFamily.Contains(viewFamilyType.ViewFamily))
            {
                return null;
            }

            return viewFamilyType.FamilyName;
        }

        /// <summary>
        /// View families kept out of the view tree: schedules, reports, legends, drafting views,
        /// sheets, image views and the invalid family. Views of these families get neither a group
        /// nor a leaf.
        /// </summary>
        private static ISet<ViewFamily> ViewFinFamily { [MethodImpl(MethodImplOptions.NoInlining)] get; } = new HashSet<ViewFamily>
                                                                 {
                                                                     ViewFamily.Invalid,
                                                                     ViewFamily.ImageView,
                                                                     ViewFamily.Schedule,
                                                                     ViewFamily.CostReport,
                                                                     ViewFamily.LoadsReport,
                                                                     ViewFamily.PressureLossReport,
                                                                     ViewFamily.Legend,
                                                                     ViewFamily.Drafting,
                                                                     ViewFamily.Sheet,
                                                                     ViewFamily.PanelSchedule,
                                                                     ViewFamily.GraphicalColumnSchedule
                                                                 };
    }
}
