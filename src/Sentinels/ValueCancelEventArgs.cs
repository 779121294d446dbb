/*
 * Cancellable event data carrying one object value, with property failures reported to
 * ExceptionReporter and rethrown.
 */
using System;
using System.ComponentModel;

namespace Sentinels {
	public sealed class ValueCancelEventArgs : CancelEventArgs {
		private object value;
		/// <summary>
		/// e seeds the base Cancel flag; both ref arguments are only read, never written back.
		/// </summary>
		public ValueCancelEventArgs(ref object d, ref bool e) : base(e) {
			value = d;
		}
		public object Value {
			get { try {
				return this.value;
			} catch (Exception ex) { ExceptionReporter.ReportGetError(ex, this); throw; } }
			set { try {
				this.value = value;
			} catch (Exception ex) { ExceptionReporter.ReportHandlerError(ex, this, value); throw; } }
		}
	}
}
