/*
 * Wraps an entity value with a display text and a selection flag for one item of a check list.
 * Equals and GetHashCode look only at Value. Two items with different text or selection state
 * therefore still count as equal. ToString returns the text for display.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using JetBrains.Annotations;

namespace Common {
    /// <summary>
    /// CheckList控件中Item节点的实体对象。
    /// </summary>
    /// <typeparam name="T">实体对象的类型。</typeparam>
    public class CheckListItemData<T> : IEquatable<CheckListItemData<T>> {
        /// <summary>
        /// 标识是否被选中。
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 显示的文字。
        /// </summary>
        private readonly string text;
        /// <summary>
        /// 实体对象。
        /// </summary>
        private readonly T value;

        /// <summary>
        /// 获取是否被选中。
        /// </summary>
        public bool IsSelected {
            get { return isSelected; }
            // This is a plain field assignment, so setting it raises no property-change
            // notification.
            set { isSelected = value; }
        }

        /// <summary>
        /// 获取显示的文字。
        /// </summary>
        public string Text {
            get { return text; }
        }

        /// <summary>
        /// 获取实体对象。
        /// </summary>
        public T Value {
            get { return value; }
        }

        /// <summary>
        /// 通过实体对象和显示文字初始化CheckListItemData类的新实例。
        /// </summary>
        /// <param name="value">实体对象。</param>
        /// <param name="text">显示的文字。</param>
        public CheckListItemData([NotNull]T value, string text) {
            // Value must be present because GetHashCode calls Value.GetHashCode directly; text is
            // stored as given and is not checked.
            value.AssertGenericNotNull(nameof(value));
            this.value = value;
            this.text = text;
        }
        #region 重写基本
        /// <summary>
        /// 判断是否和另一个对象相等。
        /// </summary>
        /// <param name="other">另一个对象。</param>
        /// <returns>是否相等。</returns>
        public bool Equals(CheckListItemData<T> other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // The exact runtime type must match, so an item of a derived class never equals a
            // base-class item wrapping the same value.
            if (GetType() != other.GetType()) {
                return false;
            }
            // Uses the default comparer for T, so the result follows T's own equality; Text and
            // IsSelected play no part.
            return EqualityComparer<T>.Default.Equals(this.Value, other.Value);
        }

        /// <summary>
        /// 判断是否和另一个对象相等。
        /// </summary>
        /// <param name="obj">另一个对象。</param>
        /// <returns>是否相等。</returns>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (GetType() != obj.GetType()) {
                return false;
            }
            // The type check above guarantees this cast succeeds; the typed overload then compares
            // the wrapped values.
            return this.Equals(obj as CheckListItemData<T>);
        }

        /// <summary>
        /// 获取哈希码，按实体对象的哈希码。
        /// </summary>
        /// <returns>哈希码。</returns>
        public override int GetHashCode() {
            // Matches Equals, which also looks only at Value, so equal items hash alike in sets
            // and dictionaries.
            return Value.GetHashCode();
        }

        /// <summary>
        /// 返回对象的字符串表示形式，按显示文字。
        /// </summary>
        /// <returns>对象的字符串表示形式。</returns>
        public override string ToString() {
            return Text;
        }
        #endregion
    }
}
