/*
 * Measures elapsed milliseconds from Environment.TickCount: Start records the tick and clears any
 * stop, Stop freezes the reading, and Elapsed returns the frozen span or, while running, the span
 * up to now.
 */
using System;

namespace Lorvotor.Common
{
    //----
    public class StopWatch
    {
        private int m_StartTime = 0;
        private int m_StopTime = 0;
        //----
        public int Elapsed
        {
            get
            {
                // A stop tick of 0 means the watch is still running.
                if (m_StopTime != 0) return m_StopTime - m_StartTime;

                return Environment.TickCount - m_StartTime;
            }
        }
        //----
        public void Start()
        {
            m_StartTime = Environment.TickCount;
            m_StopTime = 0;
        }
        //----
        public void Stop(bool debug, string pre)
        {
            // Before any Start the stop is not recorded.
            if (m_StartTime != 0)
                m_StopTime = Environment.TickCount;
        }
        //----
        public void Stop()
        {
            Stop(false, "");
        }

    }
}
