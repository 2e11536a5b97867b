using System;
using System.IO;
using Common;

namespace AppContext.Protector {
	/// <summary>
	/// 管理注册码：读取保存的注册码、激活新的注册码。
	/// 注册码须通过 Validator 的验证才被接受（见 KeyValidator）。
	/// </summary>
	public static class KeyManager {
		#region 字段及属性

		private static readonly KeyValidator validator = new KeyValidator();

		/// <summary>
		/// 注册码验证及授权状态。
		/// </summary>
		public static KeyValidator Validator => validator;

		/// <summary>
		/// 已通过验证的注册码信息；没有时为 null。
		/// </summary>
		public static KeyInfo KeyInfo { get; private set; }

		/// <summary>
		/// 注册码文件（AppPathUtils.GetRegisterFile()）中是否保存有注册码。
		/// </summary>
		public static bool HasStoredKey { get; private set; }

		#endregion

		#region 方法

		/// <summary>
		/// 初始化：读取注册码文件中保存的注册码并验证。
		/// </summary>
		public static void Initialize() {
			KeyInfo = null;
			HasStoredKey = false;

			string file = AppPathUtils.GetRegisterFile();
			if (!File.Exists(file)) {
				return;
			}

			string key = File.ReadAllText(file).Trim();
			HasStoredKey = key.Length > 0;
			if (HasStoredKey && validator.Validate(key, KeyUtils.GetMachineCode(), out KeyInfo keyInfo)) {
				KeyInfo = keyInfo;
			}
		}

		/// <summary>
		/// 用注册码 key 激活：验证通过后保存到注册码文件；不通过时抛出异常，已有的授权不变。
		/// </summary>
		/// <param name="key">注册码。</param>
		public static void Register(string key) {
			if (key.IsNullOrWhiteSpace()) {
				throw new ArgumentException("请输入注册码。", nameof(key));
			}

			key = key.Trim();
			if (!validator.Validate(key, KeyUtils.GetMachineCode(), out KeyInfo keyInfo)) {
				throw new InvalidOperationException("注册码无效。");
			}

			// The register folder is not created by AppPathUtils, so it is made here.
			Directory.CreateDirectory(AppPathUtils.GetRegisterDir());
			File.WriteAllText(AppPathUtils.GetRegisterFile(), key);
			HasStoredKey = true;
			KeyInfo = keyInfo;
		}

		#endregion
	}
}
