namespace Common
{
   /// <summary>
   /// Extension-syntax wrappers over StringUtil. The hash methods return raw digest bytes of the
   /// UTF-8 text, not a formatted string. The SHA-256, SHA-384 and SHA-512 methods call the
   /// StringUtil members whose names end in String.
   /// </summary>
   public static class StringExtensions
   {
      #region 字符串的HASH

      /// <summary>
      /// 获取MD5 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetMd5(this string source)
      {
         return StringUtil.GetMd5(source); 
      }

      /// <summary>
      /// 获取SHA1 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha1(this string source)
      {
         return StringUtil.GetSha1(source);
      }

      /// <summary>
      /// 获取SHA256 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha256(this string source)
      {
         return StringUtil.GetSha256String(source);
      }

      /// <summary>
      /// 获取SHA384 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha384(this string source)
      {
         return StringUtil.GetSha384String(source);
      }
      /// <summary>
      /// 获取SHA512 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha512(this string source)
      {
         return StringUtil.GetSha512String(source);
      }

      #endregion

      /// <summary>
      /// 替换下划线 "_"为 "__"
      /// 如: _A __B C_ _
      /// 替换后为 __A __B C__ _
      /// 如果没有下划线则不做任何处理
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static string ReplaceUnderscore(this string source)
      {
         // A run of two or more underscores, and an underscore at the end of the text, are left as
         // they are.
         return StringUtil.ReplaceUnderscore(source);
      }
   }
}
