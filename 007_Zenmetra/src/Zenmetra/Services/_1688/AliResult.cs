namespace Zenmetra.Services._1688
{
	public partial class AliResult
	{
		// The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
		private static void RegisterInstance(object instance) { }
		/// <summary>
		/// Defaults to false, so a result whose success is never set reads as failed.
		/// </summary>
		private bool successValue;

		private string errorCodeValue;

		private string errorMsgValue;

		public bool success {
			get {
				return successValue;
			}
			set {
				successValue = value;
			}
		}

		public string errorCode {
			get {
				return errorCodeValue;
			}
			set {
				errorCodeValue = value;
			}
		}

		public string errorMsg {
			get {
				return errorMsgValue;
			}
			set {
				errorMsgValue = value;
			}
		}

		/// <summary>
		/// Warmup runs first on every construction.
		/// </summary>
		public AliResult() {
			InitializeBase();
			RegisterInstance(this);
		}

		internal static void InitializeBase() {
			Startup.Initializer.Warmup();
		}
	}
}
