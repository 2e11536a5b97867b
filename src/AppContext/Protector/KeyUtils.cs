using System;
using Common;

namespace AppContext.Protector {
	/// <summary>
	/// 注册码相关的实用方法。
	/// </summary>
	public static class KeyUtils {
		/// <summary>
		/// 获取本机的机器码：由计算机名与处理器个数算出的 32 位数，同一台计算机上总是相同。
		/// 注册码按机器码签发，注册界面以 8 位十六进制显示。
		/// </summary>
		public static uint GetMachineCode() {
			string identity = Environment.MachineName.ToUpperInvariant() + "|" + Environment.ProcessorCount;
			byte[] hash = StringUtil.GetSha256String(identity);
			// The first four bytes of the digest, most significant first.
			return (uint)(hash[0] << 24 | hash[1] << 16 | hash[2] << 8 | hash[3]);
		}
	}
}
