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
			return label;
		}

		public void SetLabel(string c) {
			label = c;
		}

		public System.DateTime GetTimestamp() {
			return timestamp;
		}

		public void SetTimestamp(System.DateTime c) {
			timestamp = c;
		}

		public long GetCount() {
			return count;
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
