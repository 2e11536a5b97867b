using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FluentValidation;

namespace Common
{
    /// <summary>
    /// FluentValidation 规则（在派生类的构造函数中用 RuleFor 定义）之上的 <see cref="Common.IValidator{T}"/>：
    /// Validate 记下各属性的错误，并为错误有变化的属性引发 ErrorsChanged，供视图模型实现 INotifyDataErrorInfo。
    /// </summary>
    /// <typeparam name="T">被验证的类型</typeparam>
    public abstract class FluentValidator<T> : AbstractValidator<T>, Common.IValidator<T>
    {
        /// <summary>
        /// Errors of the last Validate, by property name, in the order the rules reported them.
        /// </summary>
        private Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// 上次验证是否有错误。
        /// </summary>
        public bool HasErrors => errors.Count > 0;

        /// <summary>
        /// 验证 instance，返回各属性的错误信息（一个属性有多条时以换行连接）；没有错误时为空字典。
        /// </summary>
        IDictionary<string, string> Common.IValidator<T>.Validate(T instance)
        {
            var result = Validate(instance);
            var newErrors = new Dictionary<string, List<string>>();
            foreach (var failure in result.Errors)
            {
                string name = failure.PropertyName ?? string.Empty;
                if (!newErrors.TryGetValue(name, out List<string> messages))
                {
                    messages = new List<string>();
                    newErrors.Add(name, messages);
                }
                messages.Add(failure.ErrorMessage);
            }

            // A property is reported when its errors appeared, went away or changed.
            var changed = errors.Keys.Union(newErrors.Keys)
                                .Where(x => !errors.TryGetValue(x, out List<string> oldMessages)
                                            || !newErrors.TryGetValue(x, out List<string> newMessages)
                                            || !oldMessages.SequenceEqual(newMessages))
                                .ToList();
            errors = newErrors;
            foreach (var name in changed)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
            }

            return errors.ToDictionary(x => x.Key, x => string.Join(Environment.NewLine, x.Value));
        }

        /// <summary>
        /// 上次验证的全部错误信息。
        /// </summary>
        public IList<string> GetAllErrors()
        {
            return errors.Values.SelectMany(x => x).ToList();
        }

        /// <summary>
        /// 属性 propertyName 的错误信息；propertyName 为 null 或空时返回全部错误信息。
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return GetAllErrors();
            }

            return errors.TryGetValue(propertyName, out List<string> messages) ? messages.ToList() : new List<string>();
        }
    }
}
