using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// 枚举的实用方法。
    /// </summary>
    public static class EnumExt
    {
        /// <summary>
        /// 枚举值的说明：[Description] 的文字，没有时为枚举值的名称。
        /// </summary>
        public static string GetDescription<T>(T value) where T : struct
        {
            string name = value.ToString();
            FieldInfo field = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Static);
            var attr = field?.GetCustomAttribute<DescriptionAttribute>();
            return attr?.Description ?? name;
        }

        /// <summary>
        /// 枚举值的说明，同 GetDescription。
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }

        /// <summary>
        /// 枚举 T 的每个值一项，按声明顺序，显示文字为其说明（见 GetDescription），都未选中。
        /// </summary>
        public static List<CheckListItemData<T>> GetCheckListItemData<T>() where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(typeof(T).FullName + " 不是枚举类型。", nameof(T));
            }

            var list = new List<CheckListItemData<T>>();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var value = (T)field.GetValue(null);
                list.Add(new CheckListItemData<T>(value, GetDescription(value)));
            }

            return list;
        }
    }
}
