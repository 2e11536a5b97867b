/*
 * Licensing state enums, each value carrying a display description. AuthState reuses KeyState's
 * values 0 to 4 and adds the two trial states as 5 and 6.
 */
using System.ComponentModel;

namespace AppContext.Protector
{
    public enum AuthState
    {
        [Description("没有授权")]
        None = 0,

        [Description("尚未开始")]
        NotBegin = 1,

        [Description("已激活")]
        Registered = 2,

        [Description("激活已过期")]
        Expired = 3,

        [Description("激活已失效")]
        Failure = 4,

        [Description("试用")]
        Trial = 5,

        [Description("试用已结束")]
        TrialExpired = 6,
    }

    public enum AuthType
    {
        All = 0,

        Registered = 1
    }

    public enum KeyState
    {
        [Description("没有授权")]
        None = 0,

        [Description("尚未开始")]
        NotBegin = 1,

        [Description("已激活")]
        Registered = 2,

        [Description("激活已过期")]
        Expired = 3,

        [Description("激活已失效")]
        Failure = 4,
    }

    /// <summary>
    /// TrialState has its own numbering: Trial is 1 and Expired 2, which are NotBegin and
    /// Registered in AuthState. Convert by name, not by casting.
    /// </summary>
    public enum TrialState
    {
        [Description("无试用信息")]
        None = 0,

        [Description("试用")]
        Trial = 1,

        [Description("试用已过期")]
        Expired = 2
    }
}
