// 终端任务日志与策略日志的替身：任务日志经 Messenger 发给日志视图，策略日志由 NLog 写到程序目录下的文件
using GalaSoft.MvvmLight.Messaging;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Alnonex.Framework.MM.Common.Log
{
    public enum TaskLogLevel
    {
        Debug,
        Normal,
        Warning,
        Error,
        Fatal,
        Risk
    }

    public class TaskLogData
    {
        public int TaskId { get; set; }

        public string Data { get; set; }

        public TaskLogLevel Level { get; set; }
    }

    public static class TaskLogger
    {
        public static void Debug(int taskId, string text)
        {
            Send(taskId, text, TaskLogLevel.Debug);
        }

        public static void Info(int taskId, string text)
        {
            Send(taskId, text, TaskLogLevel.Normal);
        }

        public static void Error(int taskId, string text)
        {
            Send(taskId, text, TaskLogLevel.Error);
        }

        public static void Fatal(int taskId, string text)
        {
            Send(taskId, text, TaskLogLevel.Fatal);
        }

        private static void Send(int taskId, string text, TaskLogLevel level)
        {
            Messenger.Default.Send(new TaskLogData { TaskId = taskId, Data = text, Level = level });
        }
    }
}

namespace Alnonex.QR.Kernel.Utility
{
    public static class LoggerHelper
    {
        public static readonly Logger StrategyLogger = CreateStrategyLogger();

        private static Logger CreateStrategyLogger()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRuleForAllLevels(new FileTarget("strategy") { FileName = "${basedir}/Log/MmStrategy.log" });
            LogFactory factory = new LogFactory();
            factory.Configuration = config;
            return factory.GetLogger("Strategy");
        }
    }
}
