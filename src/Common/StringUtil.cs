/*
 * String helpers. Format builds culture-specific messages with readable nulls and type names. The
 * hash methods return raw digest bytes of the UTF-8 text. ReplaceUnderscore doubles lone
 * underscores with a regex, and CreateBytesDefineString renders text as a brace-wrapped hex byte
 * list.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Common.Reflection;

namespace Common
{
   public static class StringUtil
   {
      /// <summary>
      /// Format function for internal error messages.
      /// </summary>
      public static string Format(string message, params object[] args)
      {
         // Each argument is replaced in the caller's array by its Format(object) text before
         // string.Format runs, so an explicitly passed array is left holding strings.
         for (int i = 0; i < args.Length; i++)
         {
            args[i] = Format(args[i]);
         }

         return string.Format(Locale.Exceptions.Culture, message, args);
      }
      /// <summary>
      /// Convert value to a string, using "null" if null.
      /// </summary>
      ///
      public static string Format(object value)
      {
         if (value == null)
         {
            return "(null)";
         }

         Type theType = value as Type;
         if (theType != null)
         {
            return theType.FullName();
         }

         return value.ToString();
      }

      #region 字符串的Hash

      /// <summary>
      /// 获取字符串的哈希值
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      private static byte[] getHashString<THashAlgorithm>(string source) where THashAlgorithm: HashAlgorithm, new()
      {
         source.AssertNotNull("source");
         var hashAlgorithm = new THashAlgorithm();
         // The text is encoded as UTF-8 before hashing, and the digest bytes are returned with no
         // hex conversion despite the method names: 16 bytes for MD5, 20 for SHA1, and 32, 48 or
         // 64 for the SHA-2 variants.
         byte[] hashArray = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(source));
         return hashArray;
      }

      public static byte[] GetMd5(string source)
      {
         return getHashString<MD5CryptoServiceProvider>(source);
      }

      /// <summary>
      /// 获取SHA1 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha1(string source)
      {
         return getHashString<SHA1CryptoServiceProvider>(source);
      }

      /// <summary>
      /// 获取SHA256 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha256String(string source)
      {
         return getHashString<SHA256CryptoServiceProvider>(source);
      }

      /// <summary>
      /// 获取SHA384 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha384String(string source)
      {
         return getHashString<SHA384CryptoServiceProvider>(source);
      }
      /// <summary>
      /// 获取SHA512 字符串
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      public static byte[] GetSha512String(string source)
      {
         return getHashString<SHA512CryptoServiceProvider>(source);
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
      public static string ReplaceUnderscore(string source)
      {
         source.AssertNotNull("source");

         // Matches an underscore with no underscore before it and neither an underscore nor the
         // end of text after it. Runs of two or more, and a final lone underscore, stay unchanged,
         // so "a_b_" becomes "a__b_".
         string pattern = "(?<!_)_(?!(_|$))";
         string replacement = "__";
         return System.Text.RegularExpressions.Regex.Replace(source, pattern, replacement);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public static string CreateBytesDefineString(string source)
      {
         var source1 = new UTF8Encoding();
         var bytes1 = source1.GetBytes(source);
         // The text goes to UTF-8, then to Base64, then the Base64 characters back to UTF-8, and
         // those bytes are printed; for example, "A" gives 0x51, 0x51, 0x3d, 0x3d.
         var source2 = Convert.ToBase64String(bytes1);
         var bytes2 = source1.GetBytes(source2);

         var sb = new System.Text.StringBuilder();
         sb.AppendLine("{");
         var firstLine = true;
         foreach (var b in bytes2)
         {
           // firstLine is true only for the first byte, so separators fall between items; the list
           // sits on its own line between "{" and "}".
           if (!firstLine) sb.Append(", ");
           sb.Append($"0x{b:x2}");
           firstLine = false;
         }
         sb.AppendLine();
         sb.Append("}");

         return sb.ToString();
      }
   }
}
