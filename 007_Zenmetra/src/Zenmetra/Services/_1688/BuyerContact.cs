namespace Zenmetra.Services._1688
{
	public partial class BuyerContact
	{
		// The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
		private static void RegisterInstance(object instance) { }
		private string phoneValue;

		private string imInPlatformValue;

		private string nameValue;

		public string phone {
			get {
				return phoneValue;
			}
			set {
				phoneValue = value;
			}
		}

		public string imInPlatform {
			get {
				return imInPlatformValue;
			}
			set {
				imInPlatformValue = value;
			}
		}

		public string name {
			get {
				return nameValue;
			}
			set {
				nameValue = value;
			}
		}

		/// <summary>
		/// All three fields start null and change only through the setters.
		/// </summary>
		public BuyerContact() {
			InitializeBase();
			RegisterInstance(this);
		}

		internal static void InitializeBase() {
			Startup.Initializer.Warmup();
		}
	}
}
