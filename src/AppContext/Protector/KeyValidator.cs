using System;

namespace AppContext.Protector {
	/// <summary>
	/// 注册码验证及授权状态（KeyManager.Validator）。
	/// 注册码由厂商的授权服务按机器码签发，也只有该服务能验证；它不是本程序的一部分，
	/// 所以这里的验证一律拒绝：没有注册码能通过，授权状态为“没有授权”（或保存的注册码“激活已失效”）。
	/// </summary>
	public sealed class KeyValidator {
		#region 方法

		/// <summary>
		/// 验证注册码 key 是否为本机（machineCode）签发的有效注册码，有效时给出注册码信息。
		/// </summary>
		/// <returns>总是 false：验证属于厂商的授权服务，本程序中不存在。</returns>
		internal bool Validate(string key, uint machineCode, out KeyInfo keyInfo) {
			keyInfo = null;
			return false;
		}

		/// <summary>
		/// 获取注册码的状态。
		/// </summary>
		public KeyState GetKeyState() {
			KeyInfo keyInfo = KeyManager.KeyInfo;
			if (keyInfo == null) {
				// A key kept in the register file that does not validate is reported as failed.
				return KeyManager.HasStoredKey ? KeyState.Failure : KeyState.None;
			}

			DateTime today = DateTime.Today;
			if (today < keyInfo.BeginDate.Date) {
				return KeyState.NotBegin;
			}
			if (today > keyInfo.EndDate.Date) {
				return KeyState.Expired;
			}
			return KeyState.Registered;
		}

		/// <summary>
		/// 获取授权剩余天数（含今天）；没有有效的注册码或已过期时为 0。
		/// </summary>
		public int GetDaysLeft() {
			KeyInfo keyInfo = KeyManager.KeyInfo;
			if (keyInfo == null) {
				return 0;
			}
			int days = (keyInfo.EndDate.Date - DateTime.Today).Days + 1;
			return Math.Max(0, days);
		}

		#endregion
	}
}
