/*
 * Event data holding a tick count and a flag; property access that throws is reported to
 * ExceptionReporter, with the value for setters, then rethrown.
 */
using System;

namespace Sentinels {
	public sealed class LongFlagEventArgs : EventArgs {
		private long ticks;
		private bool flagged;
		public LongFlagEventArgs(long d, ref bool e) {
			ticks = d;
			// Copies e's value, so setting Flagged later never writes back to the caller's
			// variable.
			flagged = e;
		}
		public long Ticks {
			get { try {
				return this.ticks;
			} catch (Exception ex) { ExceptionReporter.ReportGetError(ex, this); throw; } }
			set { try {
				this.ticks = value;
			} catch (Exception ex) { ExceptionReporter.ReportHandlerError(ex, this, value); throw; } }
		}
		public bool Flagged {
			get { try {
				return this.flagged;
			} catch (Exception ex) { ExceptionReporter.ReportGetError(ex, this); throw; } }
			set { try {
				this.flagged = value;
			} catch (Exception ex) { ExceptionReporter.ReportHandlerError(ex, this, value); throw; } }
		}
	}
}
