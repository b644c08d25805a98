/*
 * Measures a smoothed frame rate and keeps a small store of on-screen text lines that expire after
 * a fixed time. Each call to update counts one frame. Every 0.1 seconds of real time, update turns
 * the count into a sample in an eight-slot ring buffer, and FPS reports the average. The
 * constructor registers the instance returned by getInstance and subscribes to
 * Application.logMessageReceived. dispose removes that subscription, and a second dispose does
 * nothing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
namespace TallaVio.AUSTIN.Development
{
    public class cDebugOut : iDisposable
    {
        private class cLine
        {
            public string line;
            public float timer;
            public cLine(string _line, float _timer)
            {
                line = _line.TrimEnd('\r').TrimEnd('\n');
                timer = _timer;
            }
        }

        private class cLineOut
        {
            public string lines;
            public int len;

            public cLineOut(List<cLine> _lines)
            {
                update(_lines);
            }

            public void update(List<cLine> _lines)
            {
                StringBuilder sb = new StringBuilder();
                _lines.ForEach(x =>
                {
                    // Each line, including the last, is followed by a newline, and len records the
                    // line count.
                    sb.Append(x.line).Append("\n");
                });
                lines = sb.ToString();
                len = _lines.Count;
            }
        }

        private class cLineInfo
        {
            private List<cLine> line;
            private cLineOut lineout;
            private List<cLine> destroyline;

            public cLineInfo()
            {
                line = new List<cLine>();
                lineout = new cLineOut(line);
                destroyline = new List<cLine>();
            }

            public void addln(string l)
            {
                line.Add(new cLine(l, TIMER_MAX));
                lineout.update(line);
            }

            /// <summary>
            /// A pos outside 0 to Count-1 appends instead of overwriting. Rewriting a line also
            /// restarts its two-second lifetime.
            /// </summary>
            public void writeln(string l, int pos)
            {
                if (line.Count <= pos || pos < 0)
                {
                    addln(l);
                }
                else
                {
                    line[pos].line = l;
                    line[pos].timer = TIMER_MAX;
                    lineout.update(line);
                }
            }

            public void clear()
            {
                line.Clear();
                lineout.update(line);
            }

            public void update()
            {
                destroyline.Clear();
                foreach (var i in line)
                {
                    // Uses unscaled time, so lines still expire when Time.timeScale is 0.
                    i.timer -= Time.unscaledDeltaTime;
                    if (i.timer < 0.0f)
                    {
                        // Expired lines are gathered first and removed after the loop, because
                        // removing from a List during foreach throws.
                        destroyline.Add(i);
                    }
                }
                if (destroyline.Count > 0)
                {
                    destroyline.ForEach(x => { line.Remove(x); });
                    // The joined text is rebuilt only when something was removed.
                    lineout.update(line);
                }
            }

            public Rect ongui(Rect r)
            {
                return default(Rect);
            }
        }

        private static cDebugOut g_instance;

        /// <summary>
        /// Seconds a line stays on screen after it was last written.
        /// </summary>
        private const float TIMER_MAX = 2.0f;

        private const int FPS_SIZE = 8;
        private const float FPS_INTERVAL = 0.1f;

        private const float USED_MEMORY_INTERVAL = 0.5f;
        private const float USED_MATERIAL_INTERVAL = 1f;

        private float m_fps_oldTime;
        private float m_usedmemory_oldTime;
        private float m_materialcount_oldTime;
        private int m_fps_frameCount;
        private int m_fps_count;
        private float m_fps_amount;
        /// <summary>
        /// Ring buffer of the last FPS_SIZE frame-rate samples; m_fps_amount holds their running
        /// sum.
        /// </summary>
        private float[] m_fps_rate;
        /// <summary>
        /// Average frame rate times ten; the FPS property divides it back.
        /// </summary>
        private float m_fps;
        private float m_frame;

        public cDebugOut()
        {
            m_fps_rate = new float[FPS_SIZE];

            Application.logMessageReceived += this.LogCallBackHandler;
            g_instance = this;

            disposed = false;
        }

        public static cDebugOut getInstance()
        {
            return g_instance;
        }

        public float FPS
        {
            get
            {
                return m_fps / 10;
            }
        }

        public bool disposed { get; private set; }

        public void dispose()
        {
            if (disposed)
            {
                return;
            }

            // Without this, the static event would keep calling the handler of a disposed
            // instance.
            Application.logMessageReceived -= this.LogCallBackHandler;

            disposed = true;
        }

        /// <summary>
        /// コンソール機能
        /// </summary>
        /// <param name="line"></param>
        /// <param name="lineno"></param>
        public void writelnScreen(string line, int lineno)
        {
        }

        /// <summary>
        /// コンソール機能
        /// </summary>
        public void clearScreen()
        {
        }

        private void LogCallBackHandler(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
            }
        }

        public void update()
        {
            m_fps_frameCount++;
            // m_fps_oldTime starts at 0, so the first sample spans the whole time since startup.
            float fps_interval = Time.realtimeSinceStartup - m_fps_oldTime;
            if (fps_interval >= FPS_INTERVAL)
            {
                float frameRate = (float)m_fps_frameCount / fps_interval;
                m_fps_count = (m_fps_count + 1) % FPS_SIZE;
                // Subtracts the sample being overwritten and adds the new one, keeping the sum
                // over the last eight samples without summing the whole buffer again.
                m_fps_amount = (m_fps_amount - m_fps_rate[m_fps_count] + frameRate);
                m_fps_rate[m_fps_count] = frameRate;
                // Example: 6 frames in 0.1 s gives 60. With all eight slots at 60, the sum is 480,
                // m_fps is 600 and FPS is 60. Until eight samples exist, empty slots count as 0,
                // so a single 60 sample gives FPS 7.5.
                m_fps = (m_fps_amount * 10 / (float)FPS_SIZE);

                int fps = (int)m_fps;
                fps /= 10;
                m_frame += UnityEngine.Time.deltaTime * cDefine.FPS;
                m_fps_oldTime = Time.realtimeSinceStartup;
                m_fps_frameCount = 0;
            }
        }

        public void onGUI()
        {

        }
    }
}
