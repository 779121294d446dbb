/*
 * Writes errors to trace output, each message led by the runtime type name of the object involved,
 * and declares sealed event-argument types that carry no data of their own.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Sentinels
{
    static class ExceptionReporter
    {
        /// <summary>
        /// Every method here reads the type name of instance first, so a null instance throws
        /// NullReferenceException instead of logging.
        /// </summary>
        public static void ReportGetError(Exception ex, object instance) => Trace.TraceError("{0} get: {1}", instance.GetType().Name, ex);
        public static void ReportHandlerError(Exception ex, object instance, object value) => Trace.TraceError("{0} set {1}: {2}", instance.GetType().Name, value, ex);
        public static void TryLogException(Exception ex, object instance, object value, Type targetType, object parameter, CultureInfo culture) => Trace.TraceError("{0} {1} to {2}: {3}", instance.GetType().Name, value, targetType, ex);
    }

    public sealed class Args : EventArgs { }
    public sealed class OtherArgs : EventArgs { }
    public sealed class NotifyEventArgs : EventArgs { }
    public sealed class StateChangedEventArgs : EventArgs { }
}
