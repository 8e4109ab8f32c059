using System;
using System.Threading;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// This class is used to benchmark code within the application in any necessary way.
    /// </summary>
    public sealed class RunTime
    {
        // Fields
        private static long startTime;
        private static long stopTime;
        private static long freq;

        // Methods
        static RunTime()
        {
            startTime = 0L;
            stopTime = 0L;
            // Without a counter frequency no duration can be computed, so type initialization
            // fails and every member throws.
            if (!PhoebeGlobalNativeMethods.QueryPerformanceFrequency(out freq))
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public static void Start()
        {
            // Sleeping 0 yields the rest of the time slice so the start reading is less likely to
            // be split by a thread switch.
            Thread.Sleep(0);
            PhoebeGlobalNativeMethods.QueryPerformanceCounter(out startTime);
        }

        /// <summary>
        /// 结束
        /// </summary>
        public static void Stop()
        {
            PhoebeGlobalNativeMethods.QueryPerformanceCounter(out stopTime);
        }

        // Properties
        /// <summary>
        /// Gets the duration in seconds that passed between Start and Stop calls.
        /// </summary>
        public static double DurationSecs
        {
            get
            {
                // A zero start or stop means one call is missing; 0 is returned rather than a
                // bogus span.
                if ((startTime == 0L) || (stopTime == 0L))
                {
                    return 0.0;
                }
                // Ticks divided by ticks per second; 5,000,000 ticks at 10,000,000 per second
                // gives 0.5 seconds.
                return (((double)(stopTime - startTime)) / ((double)freq));
            }
        }

        /// <summary>
        /// Gets the duration in miliseconds that passed between Start and Stop calls.
        /// </summary>
        public static float DurationMsel
        {
            get
            {
                if ((startTime == 0L) || (stopTime == 0L))
                {
                    return 0f;
                }
                // The format keeps at most three decimals, so 12.34567 ms becomes 12.346; parsing
                // uses the current culture.
                return float.Parse((DurationSecs * 1000.0).ToString("##0.###"));
            }
        }
    }

    
}
