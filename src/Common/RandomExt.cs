using System;
using System.Runtime.CompilerServices;

namespace Common
{
    /// <summary>
    /// 共享的随机数发生器。
    /// </summary>
    public static class RandomExt
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// 返回 [0, maxValue) 之间的随机整数。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Next(int maxValue)
        {
            lock (random)
            {
                return random.Next(maxValue);
            }
        }
    }
}
