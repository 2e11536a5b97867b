namespace Detection
{
    /// <summary>
    /// 检测库的信息。
    /// </summary>
    public static class Library
    {
        private static string version;

        /// <summary>
        /// 检测库（本程序集）的版本，形如 "1.2.3.4"；规则记录创建时记下它。
        /// </summary>
        public static string Version
        {
            get
            {
                if (version == null)
                {
                    version = typeof(Library).Assembly.GetName().Version.ToString();
                }
                return version;
            }
        }
    }
}
