/*
 * Starts and stops trading strategies for tasks and keeps the running ones in a dictionary keyed
 * by task id, guarded by a Mutex. StartTask first validates the task. Under the lock it then
 * builds the strategy from a plugin assembly, collects an account per stock code, calls Init with
 * this service as status listener, registers the entry and only then calls Start. Stop undoes this
 * under the same lock, and both broadcast a TaskRunningMessage through the MVVM Light Messenger.
 * Strategies report back through StrategyStatusChanged, which stops the task or updates its
 * TaskInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

using GalaSoft.MvvmLight.Messaging;

using Alnonex.Framework.MM.Common.Interface;
using Alnonex.Framework.MM.Common.Utility;
using Alnonex.Framework.MM.Common.DataModel;
using Alnonex.Framework.MM.Common.Log;
using Alnonex.Framework.Models;
using Alnonex.Framework.Models.Model;
using Alnonex.Framework.SelfDevelopment.BaseFunction;

using Alnonex.Plugins.MmTrade.Model;
using System.Reflection;
using Alnonex.Plugins.MmTrade.Properties;

namespace Alnonex.Plugins.MmTrade.Service
{
    public class RunningTaskService : IStrategyStatusListener
    {
        // 活跃任务字典
        private Dictionary<int, RunningTask> RunningTaskDict;
        /// <summary>
        /// A System.Threading.Mutex is owned recursively by its thread, so Stop can take it again
        /// while StartTask holds it, as happens when GetTradeAccountDict reports NO_SERVICE.
        /// </summary>
        private Mutex taskDictMutex;

        public RunningTaskService()
        {
            RunningTaskDict = new Dictionary<int, RunningTask>();
            taskDictMutex = new Mutex();
        }

        /******************************************************************************************
         * 实现 IStrategyStatusListener 接口，回调中需要在UI线程跳转才能修改控件
         ******************************************************************************************/
        public void StrategyStatusChanged(TaskDataModel taskData, StrategyStatus status)
        {
            // PROGRAM_ERROR and NO_SERVICE both end the task; Stop ignores ids that are not
            // registered, so such a report from a task that never finished starting changes
            // nothing.
            if (status == StrategyStatus.PROGRAM_ERROR)//"策略未正常初始化"
            {
                Stop(taskData.TaskId);
            }
            else if (status == StrategyStatus.NO_SERVICE)//"无交易群服务"
            {
                Stop(taskData.TaskId);
            }
            else if (status == StrategyStatus.UNKNOWN)
            {
                // UNKNOWN and NORMAL only change the status text of a registered task: UNKNOWN
                // shows the WaitingRestore resource string and NORMAL clears it; other statuses
                // are ignored.
                if (RunningTaskDict.ContainsKey(taskData.TaskId))
                {
                    (RunningTaskDict[taskData.TaskId]).TaskModel.TaskInfo = Resources.WaitingRestore;
                }
            }
            else if (status == StrategyStatus.NORMAL)//"正常运行"
            {
                if (RunningTaskDict.ContainsKey(taskData.TaskId))
                {
                    (RunningTaskDict[taskData.TaskId]).TaskModel.TaskInfo = "";
                }
            }
        }
        #region 启动/停止

        /// <summary>
        /// 加载策略类，发送启动消息
        /// </summary>
        /// <param name="task">任务</param>
        public bool StartTask(TaskUIModel taskModel)
        {
            // 检查能否启动
            if (!taskModel.TaskExecutable)
            {
                string errorMessage = string.Format(Resources.StartError + "{0},{1}", taskModel.Task.TaskId, taskModel.Task.TaskName);
                TaskLogger.Error(taskModel.Task.TaskId, errorMessage);
                return false;
            }

            TaskDataModel task = taskModel.Task;

            //检查合约列表
            if (task.InstrumentList.Count < 1)
            {
                string subscriptionErrMessage = string.Format(Resources.NoInstrumentInTask, taskModel.Task.TaskName);
                TaskLogger.Error(taskModel.Task.TaskId, subscriptionErrMessage);
                return false;
            }
            //开始订阅
            foreach (InstrumentFields field in task.InstrumentList)
            {
                // Every instrument must have base stock info; the first one without it fails the
                // whole start before the lock is taken or any strategy is created.
                List<MBaseStockInfo> info = BaseInfo.QueryStockInfo(field.StockCode, field.ExchangeNo);
                if (info == null || info.Count < 1)
                {
                    string subscriptionErrMessage = string.Format(Resources.SubscriptionErr, taskModel.Task.TaskName, field.StockCode);
                    TaskLogger.Error(taskModel.Task.TaskId, subscriptionErrMessage);

                    return false;
                }

            }

            try
            {
                // The lock is taken inside try, so the finally releases it on every return below,
                // including the duplicate-id return and the catch.
                taskDictMutex.WaitOne();
                // Rejects a second start of the same task id, so at most one strategy is
                // registered per task.
                if (RunningTaskDict.ContainsKey(task.TaskId))
                {
                    //  任务已经启动
                    string RunningErrMessage = string.Format(Resources.TaskAlreadyRunning, task.TaskName);
                    TaskLogger.Error(taskModel.Task.TaskId, RunningErrMessage);
                    return false;
                }

                // Exceptions from loading the assembly, from a missing type or from a duplicate
                // stock code in GetTradeAccountDict reach the catch below and become a logged
                // false.
                IStrategy strategy = CreateStategy(task);
                Dictionary<string, AccountInfoModel> accountDict = GetTradeAccountDict(task);

                // Because && short-circuits, Init runs only when both a strategy and an account
                // dictionary exist; if Init returns false, nothing is registered and the method
                // returns false.
                if (strategy != null && accountDict != null && strategy.Init(task, accountDict, this))
                {
                    RunningTask runningTask = new RunningTask()
                    {
                        TaskModel = taskModel,
                        Strategy = strategy
                    };

                    // Registered before Start, so StrategyStatusChanged finds the entry for a
                    // status callback raised during Start.
                    RunningTaskDict.Add(task.TaskId, runningTask);

                    strategy.Start();
                    taskModel.ExecState = '1';
                    string infoMsg = string.Format(Resources.StrategyRedayRun, task.TaskName);
                    TaskLogger.Info(task.TaskId, infoMsg);

                    //发送启动任务消息
                    Messenger.Default.Send<TaskRunningMessage>(new TaskRunningMessage()
                    {
                        TaskId = task.TaskId,
                        TaskState = RunningState.Start
                    });
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                string exMsg = string.Format(Resources.StartedError, task.TaskName, ex.Message);
                TaskLogger.Error(taskModel.Task.TaskId, exMsg);
                return false;
            }
            finally
            {
                taskDictMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 获取账户查询模型
        /// </summary>
        /// <param name="goalAccountModel"></param>
        /// <returns></returns>
        private Dictionary<string, AccountInfoModel> GetTradeAccountDict(TaskDataModel data)
        {
            Dictionary<string, AccountInfoModel> accountDict = new Dictionary<string, AccountInfoModel>();
            
            //  期权策略不初始化账户
            if (data.BusinClass == 'a')
            {
                return accountDict;
            }

            //  多任查询账号获取                
            AccountInfoModel accountModel = null;
            foreach (InstrumentFields field in data.InstrumentList)
            {
                // accountModel is filled through ref on each call, and that object is stored under
                // the stock code; two instruments with the same code make Add throw an
                // ArgumentException.
                var retval = QRAccountUtil.GetAccountInfoByStockCode(field.StockCode, field.ExchangeNo, data.BusinClass, ref accountModel);
                if (retval.ErrorNo != 0)
                {
                    // 获取账户模型失败
                    string logError = string.Format(Resources.InitAccountError, data.TaskName, field.StockCode, retval.ErrorMessage);
                    TaskLogger.Error(data.TaskId, logError);
                    // Reporting NO_SERVICE calls Stop, which does nothing here because the task is
                    // not registered yet; the null return then makes StartTask return false.
                    StrategyStatusChanged(data, StrategyStatus.NO_SERVICE);
                    return null;
                }
                else
                {
                    accountDict.Add(field.StockCode, accountModel);
                }
            }
            return accountDict;
        }

        /// <summary>
        /// 停止单个任务的运行
        /// </summary>
        /// <param name="task">待停止的任务</param>
        public void StopTask(TaskUIModel taskModel)
        {
            Stop(taskModel.Task.TaskId);
        }

        /// <summary>
        /// 停止所有正在运行的任务
        /// </summary>
        public void StopAllTasks()
        {
            // Copies the keys first because Stop removes entries, and removing them while
            // enumerating Keys would throw InvalidOperationException.
            List<int> taskIdList = new List<int>(RunningTaskDict.Keys);

            foreach (int taskId in taskIdList)
            {
                Stop(taskId);
            }
        }

        /// <summary>
        /// 停止已启动的任务
        /// </summary>
        /// <param name="taskId">待停止的任务</param>
        private void Stop(int taskId)
        {
            try
            {
                taskDictMutex.WaitOne();

                // An id that is not registered is silently ignored.
                if (RunningTaskDict.ContainsKey(taskId))
                {
                    RunningTask runningTask = RunningTaskDict[taskId];

                    // The strategy is stopped before the row is reset to '0' with empty TaskInfo
                    // and the entry removed; a Stop message then goes to TaskRunningMessage
                    // listeners.
                    runningTask.Strategy.Stop();
                    runningTask.TaskModel.ExecState = '0';
                    runningTask.TaskModel.TaskInfo = "";

                    RunningTaskDict.Remove(taskId);
                    string stopMessage = string.Format(Resources.TaskStarted, runningTask.TaskModel.Task.TaskName);
                    TaskLogger.Info(runningTask.TaskModel.Task.TaskId, stopMessage);

                    //发送停止任务消息
                    Messenger.Default.Send<TaskRunningMessage>(new TaskRunningMessage()
                    {
                        TaskId = taskId,
                        TaskState = RunningState.Stop
                    });
                }
            }
            finally
            {
                taskDictMutex.ReleaseMutex();
            }
        }




        /// <summary>
        /// 根据策略ID加载策略dll和类，并创建实例
        /// </summary>
        /// <param name="strategyId">策略ID</param>
        private IStrategy CreateStategy(TaskDataModel task)
        {
            string strategyPath = AppDomain.CurrentDomain.BaseDirectory + @"PlugIn\MmTrade\Strategy\";
            //  系统内置策略
            if (task.StrategyId <= 1000)
            {
                // Ids up to and including 1000 load from BuiltinStrategy and all others from
                // Strategy: StrategyId 5 with StrategyDllName Foo resolves to the base directory
                // plus PlugIn\MmTrade\BuiltinStrategy\Foo.dll.
                strategyPath = AppDomain.CurrentDomain.BaseDirectory + @"PlugIn\MmTrade\BuiltinStrategy\";
            }

            String strategyDllFullName = strategyPath + task.StrategyBaseInfo.StrategyDllName + ".dll";
            Assembly assembly = Assembly.LoadFrom(strategyDllFullName);
            // StrategyEntry must be a type name found in that assembly; a null type makes
            // CreateInstance throw ArgumentNullException, and a type that does not implement
            // IStrategy yields null through the as cast.
            Type type = assembly.GetType(task.StrategyBaseInfo.StrategyEntry);

            // Needs a public parameterless constructor, and each call makes a new strategy
            // instance.
            object strategyobj = Activator.CreateInstance(type);
            return strategyobj as IStrategy;
        }
        #endregion
    }
}
