#region


#endregion

namespace SRDebugger.Services
{
    /// <summary>
    ///     Profiler service, provides frame timing information.
    /// </summary>
    public interface IProfilerService
    {
        /// <summary>
        ///     Average frame time. Averaged between frame history size
        /// </summary>
        float AverageFrameTime { get; }

        /// <summary>
        ///     Last frame time. Determined per frame.
        /// </summary>
        float LastFrameTime { get; }

        /// <summary>
        ///     Frame buffer used to calculate frame rates
        /// </summary>
        CircularBuffer<ProfilerFrame> FrameBuffer { get; }
    }
}
