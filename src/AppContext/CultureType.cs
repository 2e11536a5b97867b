/*
 * Maps each of the two supported culture names to its Windows locale identifier.
 */
using System;
using System.ComponentModel;

namespace AppContext
{
    public enum CultureType
    {
        [Description("zh-CN")]
        zh_CN = 2052,

        [Description("en-US")]
        en_US = 1033
    }
}
