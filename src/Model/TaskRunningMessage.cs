/*
 * Defines the message that reports a task's id together with its new running state: started,
 * paused or stopped.
 */
namespace Alnonex.Plugins.MmTrade.Model
{
    /// <summary>
    /// 任务运行状态
    /// </summary>
    public enum RunningState
    {
        Start,
        Pause,
        Stop
    }

    /// <summary>
    /// 任务运行状态变化消息
    /// </summary>
    public class TaskRunningMessage
    {
        public int TaskId;
        public RunningState TaskState;
    }
}
