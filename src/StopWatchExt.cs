namespace CALBETO.Visual.Services.CpiModel.Shared {
    using System;
    using System.Diagnostics;

     static class StopWatchExt {
        private const string FORMATE = "{0} sec";
        /// <summary>
        /// Divides milliseconds by 1000: 2500 ms gives "2.5 sec". The decimal separator follows the
        /// current culture.
        /// </summary>
        private const float DECIMALIST = 1000f;

        public static string asStringInSecond(this Stopwatch stopWatch) {
            return string.Format(StopWatchExt.FORMATE, Convert.ToDouble(stopWatch.ElapsedMilliseconds)
                    / StopWatchExt.DECIMALIST);
        }

        /// <summary>
        /// Treats the value as milliseconds, the same as the Stopwatch form.
        /// </summary>
        public static string asStringInSecond(this long convertValue) {
            return string.Format(StopWatchExt.FORMATE, Convert.ToDouble(convertValue) / StopWatchExt.DECIMALIST);
        }
    }
}
