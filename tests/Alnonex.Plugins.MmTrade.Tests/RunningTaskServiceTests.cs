/*
 * Drives RunningTaskService as the panel does and checks the results through Messenger, collecting
 * task logs and running-state messages and filtering them by task id. The static constructor first
 * puts the demo strategy DLL in place, and PanelTask builds each task model from the host data.
 * The tests then check ExecState ('1' after a start, '0' after a stop), the logged messages and
 * the Start/Stop sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnonex.Framework.MM.Common.Dao;
using Alnonex.Framework.MM.Common.Interface;
using Alnonex.Framework.MM.Common.Log;
using Alnonex.Framework.Models.Model;
using Alnonex.Plugins.MmTrade.Model;
using Alnonex.Plugins.MmTrade.Properties;
using Alnonex.Plugins.MmTrade.Service;
using Alnonex.Plugins.MmTrade.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Alnonex.Plugins.MmTrade.Tests
{
    public class RunningTaskServiceTests
    {
        /// <summary>
        /// Both lists are touched only under their own lock, so a snapshot taken by Logged or
        /// States never meets a handler adding to it.
        /// </summary>
        private readonly List<TaskLogData> logs = new List<TaskLogData>();
        private readonly List<TaskRunningMessage> states = new List<TaskRunningMessage>();
        private readonly RunningTaskService service = new RunningTaskService();

        /// <summary>
        /// Runs once before the first test. Copy overwrites, so a DLL left from an earlier run does
        /// not make it fail.
        /// </summary>
        static RunningTaskServiceTests()
        {
            // 策略 DLL 放到 RunningTaskService.CreateStategy 计算的路径
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string strategyDll = baseDirectory + @"PlugIn\MmTrade\BuiltinStrategy\Alnonex.Strategy.Demo.dll";
            Directory.CreateDirectory(Path.GetDirectoryName(strategyDll));
            File.Copy(Path.Combine(baseDirectory, "Alnonex.Strategy.Demo.dll"), strategyDll, true);
        }

        public RunningTaskServiceTests()
        {
            Messenger.Default.Register<TaskLogData>(this, log => { lock (logs) { logs.Add(log); } });
            Messenger.Default.Register<TaskRunningMessage>(this, msg => { lock (states) { states.Add(msg); } });
        }

        // 同面板：任务列表建视图模型，启动前按编号取最新的任务
        private static TaskUIModel PanelTask(int taskId)
        {
            List<TaskDataModel> taskList;
            TaskStrategyDao dao = new TaskStrategyDao();
            dao.GetTaskList(out taskList);
            TaskUIModel taskModel = new MmTradePanelViewModel(taskList).ActiveTaskList.Single(t => t.Task.TaskId == taskId);
            // GetTask reads the host data again, so the model ends up holding a new task object,
            // not the one the view model listed.
            TaskDataModel task;
            Assert.False(dao.GetTask(taskId, out task).HasError());
            taskModel.Task = task;
            return taskModel;
        }

        private string[] Logged(int taskId, TaskLogLevel level)
        {
            lock (logs)
            {
                return logs.Where(l => l.TaskId == taskId && l.Level == level).Select(l => l.Data).ToArray();
            }
        }

        private RunningState[] States(int taskId)
        {
            lock (states)
            {
                return states.Where(s => s.TaskId == taskId).Select(s => s.TaskState).ToArray();
            }
        }

        [Fact]
        public void StartAndStopTaskAsThePanelDoes()
        {
            TaskUIModel taskModel = PanelTask(101);

            // A successful start logs the ready-to-run message with the task name and sets
            // ExecState to '1'. The started message is only checked once the task has been
            // stopped.
            Assert.True(service.StartTask(taskModel));
            Assert.Equal('1', taskModel.ExecState);
            Assert.Contains(string.Format(Resources.StrategyRedayRun, "50ETF做市"), Logged(101, TaskLogLevel.Normal));

            service.StopTask(taskModel);
            Assert.Equal('0', taskModel.ExecState);
            Assert.Contains(string.Format(Resources.TaskStarted, "50ETF做市"), Logged(101, TaskLogLevel.Normal));
            Assert.Equal(new[] { RunningState.Start, RunningState.Stop }, States(101));
        }

        [Fact]
        public void StopAllTasksStopsEachRunningTaskOnce()
        {
            TaskUIModel first = PanelTask(101);
            TaskUIModel second = PanelTask(102);
            Assert.True(service.StartTask(first));
            Assert.True(service.StartTask(second));

            // The second StopAllTasks must send nothing, because each task's states stay exactly
            // one Start and one Stop.
            service.StopAllTasks();
            service.StopAllTasks();

            Assert.Equal('0', first.ExecState);
            Assert.Equal('0', second.ExecState);
            Assert.Equal(new[] { RunningState.Start, RunningState.Stop }, States(101));
            Assert.Equal(new[] { RunningState.Start, RunningState.Stop }, States(102));
        }

        [Fact]
        public void OptionTaskStartsWithoutAccounts()
        {
            TaskUIModel taskModel = PanelTask(108);

            Assert.True(service.StartTask(taskModel));
            Assert.Equal('1', taskModel.ExecState);
            service.StopAllTasks();
        }

        [Fact]
        public void StartTaskRefusesWithItsMessage()
        {
            // A model that was not taken from the view model's active list, with only Task set, is
            // refused with StartError followed by the task id and name.
            AssertRefused(new TaskUIModel { Task = PanelTask(101).Task }, Resources.StartError + "101,50ETF做市");
            AssertRefused(PanelTask(104), string.Format(Resources.NoInstrumentInTask, "无合约任务"));
            AssertRefused(PanelTask(105), string.Format(Resources.SubscriptionErr, "未知合约任务", "999999"));
            AssertRefused(PanelTask(106), string.Format(Resources.InitAccountError, "无账户任务", "510050", ""));
            AssertRefused(PanelTask(107), string.Format(Resources.StartedError, "策略入口错误任务", ""));

            TaskUIModel running = PanelTask(101);
            Assert.True(service.StartTask(running));
            // A second model for the running task 101 is refused as already running, and the first
            // model stays at '1'.
            AssertRefused(PanelTask(101), string.Format(Resources.TaskAlreadyRunning, "50ETF做市"));
            Assert.Equal('1', running.ExecState);
            service.StopAllTasks();
        }

        /// <summary>
        /// A refused start must return false, leave ExecState at '0' and log, at Error level for
        /// that task, a message that starts with messageStart.
        /// </summary>
        private void AssertRefused(TaskUIModel taskModel, string messageStart)
        {
            Assert.False(service.StartTask(taskModel));
            Assert.Equal('0', taskModel.ExecState);
            Assert.Contains(Logged(taskModel.Task.TaskId, TaskLogLevel.Error), m => m.StartsWith(messageStart));
        }

        [Fact]
        public void StrategyStatusShowsInTaskInfoAndErrorsStopTheTask()
        {
            TaskUIModel taskModel = PanelTask(101);
            Assert.True(service.StartTask(taskModel));

            // The service is the strategy status listener, so the test calls it as a strategy
            // would. UNKNOWN shows WaitingRestore, and NORMAL clears the info while the task keeps
            // running.
            service.StrategyStatusChanged(taskModel.Task, StrategyStatus.UNKNOWN);
            Assert.Equal(Resources.WaitingRestore, taskModel.TaskInfo);
            service.StrategyStatusChanged(taskModel.Task, StrategyStatus.NORMAL);
            Assert.Equal("", taskModel.TaskInfo);
            Assert.Equal('1', taskModel.ExecState);

            // PROGRAM_ERROR stops the task.
            service.StrategyStatusChanged(taskModel.Task, StrategyStatus.PROGRAM_ERROR);
            Assert.Equal('0', taskModel.ExecState);

            TaskUIModel other = PanelTask(102);
            Assert.True(service.StartTask(other));
            // NO_SERVICE also stops a task, with exactly one Stop after its Start.
            service.StrategyStatusChanged(other.Task, StrategyStatus.NO_SERVICE);
            Assert.Equal('0', other.ExecState);
            Assert.Equal(new[] { RunningState.Start, RunningState.Stop }, States(102));
        }
    }
}
