/*
 * Base node for a tree of titled elements with a three-state check box, built on ObservableObject
 * so bound views see Title, Level and IsChecked changes. Add links a child to its parent and sets
 * its level one deeper. Setting IsChecked pushes a definite value down to the descendants, then
 * has each ancestor in turn recompute its own state from its children. Subclasses supply Clone,
 * which the copy constructor uses to duplicate the subtree; equality and hashing go by concrete
 * type and title only.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using JetBrains.Annotations;

namespace Common {
    public abstract class TreeViewElement : ObservableObject {
        /// <summary>
        /// Must return a TreeViewElement; the copy constructor casts each child's clone with as and
        /// passes it to Add.
        /// </summary>
        public abstract object Clone();

        #region 成员
        /// <summary>
        ///  TreeViewElement的节点级别。
        /// </summary>
        private int level;
        /// <summary>
        /// TreeViewElement的标题。
        /// </summary>
        private string title;
        /// <summary>
        /// 标识是否被初始选中，仅 GUI 使用一次。
        /// </summary>
        private bool isInitiallySelected;
        /// <summary>
        /// 标识是否被选中并三态。
        /// </summary>
        private bool? isChecked = true;
        /// <summary>
        /// 父级节点。
        /// </summary>
        [CanBeNull]
        private TreeViewElement parent;
        /// <summary>
        /// 子级节点。
        /// </summary>
        [NotNull]
        private readonly ObservableCollection<TreeViewElement> children = new ObservableCollection<TreeViewElement>();
        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化 TreeViewElement 类的新实例。
        /// </summary>
        protected TreeViewElement() { }

        /// <summary>
        /// 使用标题初始化 TreeViewElement 类的新实例。
        /// </summary>
        /// <param name="title">TreeViewElement的标题。</param>
        protected TreeViewElement([NotNull]string title) {
            // The title must be non-empty; it is stored through ReplaceUnderscore, the same
            // transform the Title setter applies, so both routes store titles alike.
            title.AssertNotNullOrEmpty(nameof(title));
            this.title = title.ReplaceUnderscore();
        }

        /// <summary>
        /// 使用另一个 TreeViewElement 类的实例的数据初始化 TreeViewElement 类的新实例。
        /// </summary>
        /// <param name="other">一个 TreeViewElement 类的实例。</param>
        protected TreeViewElement([NotNull]TreeViewElement other) {
            other.AssertNotNull(nameof(other));
            this.title = other.title;
            // Level is copied before the children are added because Add derives each child's Level
            // from this node's Level.
            this.level = other.level;
            this.IsInitiallySelected = other.IsInitiallySelected;
            // The field is copied directly, bypassing SetIsChecked, so copying causes no
            // propagation and no change notification.
            this.isChecked = other.isChecked;
            //增加所有子节点。
            foreach (var item in other.Children) {
                // Each child is cloned and then re-parented to this node by Add.
                Add(item.Clone() as TreeViewElement);
            }
        }
        #endregion

        #region 字段
        /// <summary>
        /// 获取和设置TreeViewElement的标题。
        /// </summary>
        public string Title {
            get { return title; }
            set {
                // Set raises PropertyChanged only when the stored value changes, comparing against
                // the transformed title.
                Set(ref title, value.ReplaceUnderscore());
            }
        }
        /// <summary>
        /// 获取和设置 TreeViewElement 的节点级别。
        /// </summary>
        public int Level {
            get { return level; }
            set { Set(ref level, value); }
        }

        /// <summary>
        /// 获取和设置是否被初始选中。
        /// </summary>
        public bool IsInitiallySelected {
            get { return isInitiallySelected; }
            set { isInitiallySelected = value; }
        }

        /// <summary>
        /// 获取和设置是否被选中，采用可空 bool 以实现 null 时的三态效果。
        /// </summary>
        public bool? IsChecked {
            get { return isChecked; }
            // Assigning through the property requests propagation both ways; call SetIsChecked
            // directly to limit it.
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// 父基节点。
        /// </summary>
        [CanBeNull]
        public TreeViewElement Parent {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// 获取子级节点的集合。
        /// </summary>
        [NotNull]
        public ObservableCollection<TreeViewElement> Children {
            get { return children; }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 设置当前节点的 IsChecked 属性并可设置父级或子级。
        /// </summary>
        /// <param name="value">设置的值。</param>
        /// <param name="updateChildren">是否同时递归设置子级。</param>
        /// <param name="updateParent">是否同时递归设置父级。</param>
        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent) {
            isChecked = value;
            //更新后代节点。
            if (updateChildren && isChecked.HasValue) {
                // Only a definite true or false is pushed down, over a list copy of the children.
                // Each descendant is told not to update its parent, so the walk goes one way and
                // ancestors are fixed once afterwards. Example: checking a root with two children
                // and four grandchildren sets all six.
                Children.ToList().ForEach(a => a.SetIsChecked(isChecked, true, false));
            }
            //更新前代节点。
            if (updateParent && Parent != null) {
                // The parent recomputes its state from all its children, and that recomputation
                // climbs on toward the root.
                Parent.VerifyCheckState();
            }
            //通知属性改变。
            RaisePropertyChanged(nameof(IsChecked));
        }
        /// <summary>
        /// 验证设置某父节点下所有子节点的选择状态。
        /// </summary>
        private void VerifyCheckState() {
            // Starts from the first child's state and drops to null (indeterminate) at the first
            // child that differs. Children true, true give true; true, false or true, null give
            // null; with no children the state stays null.
            bool? state = null;
            bool firstTime = true;
            foreach (var current in this.Children) {
                bool? value = current.IsChecked;
                if (firstTime) {
                    state = value;
                    firstTime = false;
                }
                else {
                    if (state != value) {
                        state = null;
                        break;
                    }
                }
            }
            // updateChildren is false so the derived state does not overwrite the children it came
            // from; updateParent carries the recomputation to the next ancestor.
            SetIsChecked(state, false, true);
        }

        /// <summary>
        /// 判断是否存在指定关键字的子级节点。
        /// </summary>
        /// <param name="title">要检测的关键字。</param>
        /// <returns>是否存在指定关键字的子级节点，如果存在返回 true，不存在返回 false。</returns>
        public bool ExistsChild([NotNull]string title) {
            // Ordinal comparison makes matching exact and case-sensitive, the same rule GetChild
            // and Equals use.
            return Children.Any(a => a.Title.Equals(title, StringComparison.Ordinal));
        }

        /// <summary>
        /// 添加子节点。
        /// </summary>
        /// <param name="element">添加的子节点。</param>
        public void Add([NotNull]TreeViewElement element) {
            Children.AssertNotNull(nameof(Children));
            element.Parent = this;
            // Levels count from the parent: a child of a Level 0 node gets 1, its own child 2.
            element.Level = Level + 1;
            Children.Add(element);
        }

        /// <summary>
        /// 获取指定标题的子元素。
        /// </summary>
        /// <param name="title">指定的标题。</param>
        /// <returns>指定标题的子元素。</returns>
        [CanBeNull]
        public TreeViewElement GetChild([CanBeNull]string title) {
            // Returns the first child whose title matches exactly, or null when none does.
            return Children.FirstOrDefault(a => a.Title.Equals(title, StringComparison.Ordinal));
        }
        #endregion

        #region 重写基本
        /// <summary>
        /// 判断是否和其他对象相等，看标题是否相等。
        /// </summary>
        /// <param name="other">其他数据。</param>
        /// <returns>是否相等。</returns>
        public override bool Equals(object other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Different concrete subclasses are never equal even with the same title; children,
            // level and check state are ignored.
            if (GetType() != other.GetType()) {
                return false;
            }
            var cast = other as TreeViewElement;
            return this.Title.Equals(cast.Title, StringComparison.Ordinal);
        }

        /// <summary>
        /// 获取哈希码，按标题的。
        /// </summary>
        /// <returns>哈希码。</returns>
        public override int GetHashCode() {
            return this.Title.GetHashCode();
        }

        /// <summary>
        /// 返回对象的字符串表示。
        /// </summary>
        /// <returns>对象的字符串表示。</returns>
        public override string ToString() {
            // Appends a count per child runtime type: a node of type X with two Y children and one
            // Z child gives 'X Count:3 Y * 2 Z * 1', types in dictionary order.
            StringBuilder result = new StringBuilder($"{GetType().Name} Count:{Children.Count}");
            Dictionary<Type, int> finder = new Dictionary<Type, int>();
            foreach (var current in Children) {
                Type type = current.GetType();
                if (type != null) {
                    if (finder.ContainsKey(type)) {
                        finder[type]++;
                    }
                    else {
                        finder.Add(type, 1);
                    }
                }
            }
            foreach (KeyValuePair<Type, int> current2 in finder) {
                result.Append($" {current2.Key.Name} * {current2.Value}");
            }

            return result.ToString();
        }
        #endregion
    }
}
