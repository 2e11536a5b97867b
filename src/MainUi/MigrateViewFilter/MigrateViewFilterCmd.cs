/*
 * Copies view filters from the active graphical view to other views the user picks in a dialog.
 * Execute collects the ParameterFilterElements applied to the source view and the other views in
 * Aid.Doc. It groups those views by view family into a two-level tree and hands both trees to
 * MigrateViewFilterViewModel through the window's DataContext. After an OK result it reads the
 * checked filters and views back from the view model. Inside one transaction it applies each
 * filter to each target with the source view's visibility and graphic overrides, and any exception
 * ends the command as Failed with the exception's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using RevitCommon;
using UiCommon;

namespace MainUi.MigrateViewFilter
{
    #region Class:MigrateViewFilterCmd

    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]
    public class MigrateViewFilterCmd : UniqueTransactionCmd
    {
        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            try
            {
                #region

                var view = cmd.Application.ActiveUIDocument.ActiveGraphicalView;
                // The source view's family decides which groups and views start selected in the
                // dialog further down.
                var viewFamily = (view.Document.GetElement(view.GetTypeId()) as ViewFamilyType).ViewFamily;
                var filters = view.GetFilters();
                // Each filter id is read as a ParameterFilterElement; a filter of another kind
                // is left out of the list.
                var appliedFilters = filters.Select(GetFilterElement).Where(a => a != null).ToList();
                var appliedFilterNames = appliedFilters.Select(a => a.Name).ToList();
                // With no parameter filter on the source view there is nothing to copy, so the
                // command stops before any dialog is built.
                if (appliedFilters.Count <= 0)
                {
                    msg = "当前视图没有应用任何过滤器。";
                    return Result.Failed;
                }

                #endregion

                #region 加载视图

                // Every View element in Aid.Doc except the source itself is a candidate target;
                // the family switch below narrows this list further.
                var viewsInDoc = new FilteredElementCollector(Aid.Doc).OfClass(typeof(View)).Cast<View>().Where(a => a.Id != view.Id).Cast<View>().ToList();
                if (viewsInDoc.Count <= 0)
                {
                    msg = "当前文档只有一个有效的视图。";
                    return Result.Failed;
                }

                #endregion

                #region

                // The view model is reached only through the window's DataContext, so it must be
                // filled here, before ShowDialog; SourceView is set first because the view model's
                // Init asserts it is not null.
                var win = new MigrateViewFilterWindow();
                var vm = (MigrateViewFilterViewModel) win.DataContext;
                vm.SourceView = view;
                foreach (var a in appliedFilters)
                {
                    vm.FilterRootNode.Add(new RevitElemNode(a));
                }

                #region 分类添加视图-视图族

                var viewsByFamily = new Dictionary<ViewFamily, List<View>>();
                var familyTypes = new Dictionary<ViewFamily, ViewFamilyType>();
                foreach (var elem in viewsInDoc)
                {
                    var typeId = elem.GetTypeId();
                    var typeElem = elem.Document.GetElement(typeId);
                    // A view whose type element is missing or is not a ViewFamilyType gets no
                    // group and never appears in the dialog.
                    if (!(typeElem is null) && typeElem is ViewFamilyType type)
                    {
                        var family = type.ViewFamily;

                        #region 不支持注释过滤器

                        // Views of these families are dropped from the tree, so they can never be
                        // chosen as targets.
                        switch (family)
                        {
                            case ViewFamily.Invalid:
                            case ViewFamily.ImageView:
                            case ViewFamily.Schedule:
                            case ViewFamily.CostReport:
                            case ViewFamily.QuantityTakeoff:
                            case ViewFamily.LoadsReport:
                            case ViewFamily.Sheet:
                            case ViewFamily.Legend:
                            case ViewFamily.PressureLossReport:
                            case ViewFamily.PanelSchedule:
                            case ViewFamily.GraphicalColumnSchedule:
                                continue;
                        }

                        #endregion

                        if (!viewsByFamily.ContainsKey(family))
                        {
                            viewsByFamily.Add(family, new List<View>());
                        }

                        // Only the first ViewFamilyType met for a family is kept and stands for
                        // the whole group; for example, two floor plan views of different types
                        // share one group labelled with the first type's FamilyName.
                        if (!familyTypes.ContainsKey(family))
                        {
                            familyTypes.Add(family, type);
                        }

                        viewsByFamily[family].Add(elem);
                    }
                }

                foreach (var map in viewsByFamily)
                {
                    var family = map.Key;
                    var familyType = familyTypes[family];
                    var newRevitElemNode = new RevitElemNode(familyType)
                    {
                        Name = familyType.FamilyName,
                        IsInitiallySelected = family == viewFamily
                    };
                    var children = map.Value.Select(a => new RevitElemNode(a) {IsInitiallySelected = a.GetViewFamily() == viewFamily});
                    newRevitElemNode.Children.AddRange(children);
                    vm.ViewRootNode.Add(newRevitElemNode);
                }

                #endregion

                vm.ViewRootNode.SetIsChecked(false, true, false);
                win.ShowDialog();

                #endregion

                #region 导出数据

                // Any result other than OK, including closing the window without a button, leaves
                // the document unchanged, because DialogResult starts as Cancel.
                if (vm.DialogResult == System.Windows.MessageBoxResult.OK)
                {
                    using (var tx = new Transaction(Aid.Doc, "复制视图过滤器样式"))
                    {
                        tx.Start();
                        var filters2Copy = vm.CheckedFilters.ToList();
                        var views2Copy = vm.CheckedViews.ToList();
                        tx.SetName($"复制{filters2Copy.Count}个过滤器到{views2Copy.Count}个视图");
                        // Visibility and overrides are read from the source view once per filter,
                        // before any target changes, and are then looked up by filter id in the
                        // apply loop.
                        var forFilterIds = new Dictionary<ElementId, bool>();
                        var forFilterOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
                        foreach (var f in filters2Copy)
                        {
                            var id = f.Id;
                            forFilterIds.Add(id, view.GetFilterVisibility(id));
                            forFilterOverrides.Add(id, view.GetFilterOverrides(id));
                        }

                        // 如果有视图已经包含了过滤器，提示是否覆盖之
                        var appliedViews = new List<ElementId>();
                        // A view is recorded once for each selected filter it already holds, so it
                        // may appear more than once; only membership is used afterwards.
                        foreach (var v in views2Copy)
                        {
                            var viewFilters = v.GetFilters();
                            foreach (var f in filters2Copy)
                            {
                                var id = f.Id;
                                if (viewFilters.Contains(id))
                                {
                                    appliedViews.Add(v.Id);
                                }
                            }
                        }

                        if (appliedViews.Count > 0)
                        {
                            const string s = "目标视图中已经添加了要复制的过滤器，是否覆盖？";
                            // 覆盖应用过滤器
                            var result = System.Windows.MessageBox.Show(s, Locale.Application.AppName, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                            // 不覆盖应用过滤器
                            if (result == System.Windows.MessageBoxResult.No)
                            {
                                // Answering No removes every view holding any of the selected
                                // filters, even one it lacks others from; for example, with
                                // filters A and B and a target holding only A, that target
                                // receives neither.
                                views2Copy = views2Copy.Where(a => !appliedViews.Contains(a.Id)).ToList();
                            }
                        }

                        foreach (var v in views2Copy)
                        {
                            var viewFilters = v.GetFilters();
                            foreach (var f in filters2Copy)
                            {
                                var id = f.Id;
                                // An existing copy is removed first so that AddFilter receives an
                                // id the view no longer holds; the view's old settings for that
                                // filter are then replaced by the source's.
                                if (viewFilters.Contains(id))
                                {
                                    v.RemoveFilter(id);
                                }

                                v.AddFilter(id);
                                v.SetFilterOverrides(id, forFilterOverrides[id]);
                                // For example, a filter hidden in the source view with a red line
                                // override ends up hidden with the same override in every
                                // remaining target.
                                v.SetFilterVisibility(id, forFilterIds[id]);
                            }
                        }

                        // Only Commit keeps the changes; an exception thrown before it leaves the
                        // using block without committing and is reported by the catch below.
                        tx.Commit();
                    }
                }

                #endregion

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return Result.Failed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ParameterFilterElement GetFilterElement(ElementId a) => Aid.Doc.GetElement(a) as ParameterFilterElement;

        #endregion
    }

    #endregion
}
