/*
 * Translates the key validator's state into the application's authorization state. Each read of
 * AuthState queries KeyManager.Validator again and caches nothing. Initialize forwards to
 * KeyManager.Initialize, and AuthAttribute calls it before reading AuthState.
 */
namespace AppContext.Protector {
	/// <summary>
	/// 提供管理授权及试用状态的静态类。
	/// </summary>
	public static class AuthManager {
		/// <summary>
		/// 获取当前的授权状态。
		/// </summary>
		public static AuthState AuthState {
			get {
				AuthState state;
				KeyState keyState = KeyManager.Validator.GetKeyState();
				state = getAuthState(keyState);
				return state;
			}
		}

		/// <summary>
		/// 初始化。
		/// </summary>
		public static void Initialize() {
			KeyManager.Initialize();
		}

		private static AuthState getAuthState(KeyState keyState) {
			switch (keyState) {
			case KeyState.NotBegin:
				return AuthState.NotBegin;
			case KeyState.Expired:
				return AuthState.Expired;
			case KeyState.Registered:
				return AuthState.Registered;
			case KeyState.Failure:
				return AuthState.Failure;
			}
			// A key state with no case here, such as a newly added enum value, maps to None.
			return AuthState.None;
		}

		private static AuthState getAuthState(TrialState state) {
			switch (state) {
			case TrialState.Trial:
				return AuthState.Trial;
			case TrialState.Expired:
				return AuthState.TrialExpired;
			}
			return AuthState.None;
		}
	}
}
