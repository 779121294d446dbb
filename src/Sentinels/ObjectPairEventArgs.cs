/*
 * Event data pairing two untyped objects, either of which may be null or be replaced through its
 * setter; failures in property access are reported to ExceptionReporter and rethrown.
 */
using System;
namespace Sentinels {
	public sealed class ObjectPairEventArgs : EventArgs {
		private object first;
		private object second;
		public ObjectPairEventArgs(object d, object e) {
			first = d;
			second = e;
		}
		public object First {
			get { try {
				return this.first;
			} catch (Exception ex) { ExceptionReporter.ReportGetError(ex, this); throw; } }
			// Only setters hand the incoming value to ExceptionReporter alongside this object.
			set { try {
				this.first = value;
			} catch (Exception ex) { ExceptionReporter.ReportHandlerError(ex, this, value); throw; } }
		}
		public object Second {
			get { try {
				return this.second;
			} catch (Exception ex) { ExceptionReporter.ReportGetError(ex, this); throw; } }
			set { try {
				this.second = value;
			} catch (Exception ex) { ExceptionReporter.ReportHandlerError(ex, this, value); throw; } }
		}
	}
}
