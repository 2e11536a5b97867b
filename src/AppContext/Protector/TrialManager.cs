namespace AppContext.Protector {
	/// <summary>
	/// 试用信息。试用数据（AppPathUtils.GetTrialDataFile1/2）由厂商的安装程序写入，
	/// 也只由厂商的授权服务读取；本程序中没有试用信息，剩余天数为 0。
	/// </summary>
	public static class TrialManager {
		/// <summary>
		/// 试用剩余天数；没有试用信息时为 0。
		/// </summary>
		public static int DaysLeft => 0;
	}
}
