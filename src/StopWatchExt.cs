/*
 * Formats elapsed milliseconds as seconds, from a Stopwatch or from a raw long; for example, 1500
 * becomes 1.5 sec. string.Format uses the current culture here, so the decimal separator follows
 * the locale.
 */
namespace CALBETO.Visual.Services.CpiModel.Shared {
    using System;
    using System.Diagnostics;

     static class StopWatchExt {
        private const string FORMAT = "{0} sec";
        private const float MILLISECONDS_PER_SECOND = 1000f;

        public static string asStringInSecond(this Stopwatch stopWatch) {
            return string.Format(StopWatchExt.FORMAT, Convert.ToDouble(stopWatch.ElapsedMilliseconds)
                    / StopWatchExt.MILLISECONDS_PER_SECOND);
        }

        public static string asStringInSecond(this long convertValue) {
            return string.Format(StopWatchExt.FORMAT, Convert.ToDouble(convertValue) / StopWatchExt.MILLISECONDS_PER_SECOND);
        }
    }
}
