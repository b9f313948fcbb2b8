using System;


namespace Zenmetra.Support
{
	internal partial class RecordHolder
	{
		// The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
		private static void RegisterInstance(object instance) { }
		private string label;

		/// <summary>
		/// Defaults to DateTime.MinValue until SetTimestamp is called.
		/// </summary>
		private System.DateTime timestamp;

		private long count;

		public string GetLabel() {
			string c = label;
			return c;
		}

		public void SetLabel(string c) {
			label = c;
		}

		public System.DateTime GetTimestamp() {
			System.DateTime c = timestamp;
			return c;
		}

		public void SetTimestamp(System.DateTime c) {
			timestamp = c;
		}

		public long GetCount() {
			long c = count;
			return c;
		}

		public void SetCount(long c) {
			count = c;
		}

		/// <summary>
		/// Warmup runs first on every construction; label is null and count zero
		/// until set.
		/// </summary>
		public RecordHolder() {
			InitializeBase();
			RegisterInstance(this);
		}

		internal static void InitializeBase() {
			Startup.Initializer.Warmup();
		}
	}
}
