using System;

namespace AppContext.Protector {
	/// <summary>
	/// 已通过验证的注册码信息。只由注册码验证（KeyValidator）创建。
	/// </summary>
	public sealed class KeyInfo {
		#region 字段及属性

		/// <summary>
		/// 注册码。
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// 授权开始日期。
		/// </summary>
		public DateTime BeginDate { get; }

		/// <summary>
		/// 授权结束日期（含当天）。
		/// </summary>
		public DateTime EndDate { get; }

		#endregion

		#region 构造方法

		internal KeyInfo(string key, DateTime beginDate, DateTime endDate) {
			this.Key = key;
			this.BeginDate = beginDate;
			this.EndDate = endDate;
		}

		#endregion
	}
}
