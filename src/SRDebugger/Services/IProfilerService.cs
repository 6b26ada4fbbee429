using CircularBuffer;

namespace SRDebugger.Services
{
    /// <summary>
    /// The average covers the current session. FrameBuffer keeps only the most recent frames, as
    /// any circular buffer does.
    /// </summary>
    public interface IProfilerService
    {
        /// <summary>
        /// Gets the average frame time in the current profiling session.
        /// </summary>
        float AverageFrameTime { get; }
        
        /// <summary>
        /// Gets the last frame time.
        /// </summary>
        float LastFrameTime { get; }
        
        /// <summary>
        /// Gets a circular buffer of profiled frames.
        /// </summary>
        /// <value>The frames.</value>
        CircularBuffer<ProfilerFrame> FrameBuffer { get; }
    }

    /// <summary>
    /// Data for a single profiled frame.
    /// </summary>
    public struct ProfilerFrame
    {
        /// <summary>
        /// FrameTime covers the whole frame, and the other three fields give its update, render and
        /// other parts.
        /// </summary>
        public double FrameTime;

        public double UpdateTime;
        public double RenderTime;
        public double OtherTime;
    }
}
