/*
 * Class-level attribute that reports whether the marked class may be used. AuthType.All always
 * passes. AuthType.Registered initializes AuthManager and then passes when the state is Registered
 * or Trial.
 */
using System;

namespace AppContext.Protector {
	/// <summary>
	/// 授权说明标记。用于验证使用类的授权状态。
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class AuthAttribute : Attribute {
		#region 字段及属性

		/// <summary>
		/// 认证时的授权类型。
		/// </summary>
		public AuthType AuthType { get; set; }
		/// <summary>
		/// 判断是否已授权。
		/// </summary>
		public bool IsAuthorized {
			get {
				switch (AuthType) {
				case AuthType.All:
					return true;
				case AuthType.Registered:
					AuthManager.Initialize();
					return AuthManager.AuthState == AuthState.Registered
						|| AuthManager.AuthState == AuthState.Trial;
				}
				// Any other AuthType value is reported as not authorized.
				return false;
			}
		}

		#endregion

		#region 构造方法

		/// <summary>
		/// 授权说明标记。用于验证使用类的授权状态。
		/// </summary>
		/// <param name="authType">授权类型。</param>
		public AuthAttribute(AuthType authType) {
			this.AuthType = authType;
		}

		#endregion
	}
}
