/*
 * Event data types that carry an old and a new value. The MEP-category subclass fixes the type
 * argument and forwards both values unchanged.
 */
using System;
using RevitCommon;

namespace MainUi.NorneRixBase
{
    /// <summary>
    /// 表示属性值发生改变的事件参数
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The values are stored as given. Null and equal values are both accepted.
        /// </summary>
        public ValueChangedEventArgs(T oldVal, T newVal)
        {
            OldValue = oldVal;
            NewValue = newVal;
        }

        /// <summary>
        /// 取得属性值改变前的值
        /// </summary>
        public T OldValue { get; protected set; }

        /// <summary>
        /// 取得属性值改变后的值
        /// </summary>
        public T NewValue { get; protected set; }
    }

    /// <summary>
    /// 表示管线三种类型属性值发生改变后的评估结果
    /// </summary>
    public class MepTypeFlagsChangedEventArgs : ValueChangedEventArgs<MepCategory>
    {
        /// <summary>
        /// Equivalent to the generic base closed over the MEP category type.
        /// </summary>
        public MepTypeFlagsChangedEventArgs(MepCategory oldValue, MepCategory newValue)
            : base(oldValue, newValue) { }
    }
}
