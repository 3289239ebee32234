/*
 * Keeps one monitor model per task instrument and routes order events to it. AddTask and
 * UpdateTask create or drop TaskMonitorModel entries in both an observable list for display and a
 * dictionary keyed by stock code, exchange and task id. Each added model is subscribed and each
 * dropped one is unsubscribed. OrderFilled and OrderUpdate rebuild the same key from the event's
 * stock code, market number and external system id, and they forward the event only when a monitor
 * exists. A single Mutex guards every change and lookup on the list and dictionary.
 */
using Alnonex.Framework.Models;
using Alnonex.Framework.Models.Model;
using Alnonex.Plugins.MmTrade.Model;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Alnonex.Plugins.MmTrade.ViewModel
{
    /// <summary>
    /// 做市任务监控视图模型
    /// </summary>
    public class TaskMonitorViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Mutex ownership is recursive, so AddMonitorModel can take it again while UpdateTask
        /// already holds it, with each WaitOne paired with its own ReleaseMutex.
        /// </summary>
        private Mutex orderMutex;
        /// <summary>
        /// Maps the key built by GetKey to the monitor held in TaskMonitorList, giving event
        /// callbacks a direct lookup instead of a list scan.
        /// </summary>
        private Dictionary<string, TaskMonitorModel> taskMonitorDict;

        /// <summary>
        /// 做市任务监控model集合
        /// </summary>
        private ObservableCollection<TaskMonitorModel> _taskMonitorList;
        public ObservableCollection<TaskMonitorModel> TaskMonitorList
        {
            get
            {
                return _taskMonitorList;
            }
            set
            {
                _taskMonitorList = value;
            }
        }

        public TaskMonitorViewModel()
        {
            orderMutex = new Mutex();
            taskMonitorDict = new Dictionary<string, TaskMonitorModel>();
            _taskMonitorList = new ObservableCollection<TaskMonitorModel>();
        }

        /// <summary>
        /// 添加新任务
        /// </summary>
        public void AddTask(TaskDataModel task)
        {
            // Each instrument takes the lock separately, so monitors added earlier stay in place
            // if a later add throws.
            foreach (var inst in task.InstrumentList)
            {
                AddMonitorModel(inst, task);
            }
        }

        /// <summary>
        /// 添加任务监控model
        /// </summary>
        private void AddMonitorModel(InstrumentFields instrument, TaskDataModel task)
        {
            try
            {
                orderMutex.WaitOne();

                TaskMonitorModel taskMonitor = new TaskMonitorModel(instrument, task);
                TaskMonitorList.Add(taskMonitor);
                taskMonitor.Subscribe();

                string key = GetKey(taskMonitor.InstrumentField.StockCode, taskMonitor.InstrumentField.ExchangeNo, taskMonitor.TaskId.ToString());
                // Dictionary.Add throws on a duplicate key, so one task cannot hold two monitors
                // for the same stock code and exchange.
                taskMonitorDict.Add(key, taskMonitor);
            }
            finally
            {
                orderMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 更新任务设定
        /// </summary>
        public void UpdateTask(TaskDataModel task)
        {
            try
            {
                orderMutex.WaitOne();

                // ToList snapshots the task's monitors, so removing from TaskMonitorList inside
                // the loop does not break the enumeration.
                var oldInstList = TaskMonitorList.Where(taskMonitorModel => task.TaskId == taskMonitorModel.TaskId).ToList();
                foreach (var taskMonitor in oldInstList)
                {
                    // A monitor is kept when any instrument in the new setting shares its stock
                    // code; the exchange is not compared.
                    if (task.InstrumentList.Where(inst => inst.StockCode == taskMonitor.InstrumentField.StockCode).ToList().Count == 0)
                    {
                        TaskMonitorList.Remove(taskMonitor);
                        taskMonitor.UnSubscribe();

                        string key = GetKey(taskMonitor.InstrumentField.StockCode, taskMonitor.InstrumentField.ExchangeNo, taskMonitor.TaskId.ToString());
                        taskMonitorDict.Remove(key);
                    }
                }

                foreach (var inst in task.InstrumentList)
                {
                    // Only stock codes with no monitor for this task are added, so unchanged
                    // instruments keep their existing monitor and subscription.
                    if (TaskMonitorList.Where(taskMonitorModel => task.TaskId == taskMonitorModel.TaskId && inst.StockCode == taskMonitorModel.InstrumentField.StockCode).ToList().Count == 0)
                    {
                        // Re-enters the mutex this thread already holds.
                        AddMonitorModel(inst, task);
                    }
                }
            }
            finally
            {
                orderMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 委托成交回调
        /// </summary>
        public void OrderFilled(MEntrustDeal deal)
        {
            try
            {
                orderMutex.WaitOne();

                // The deal's external system id fills the task id position, so a deal reaches a
                // monitor only when that id equals the task id and the stock code and market
                // number match the instrument's; other deals are ignored.
                string key = GetKey(deal.StockCode, deal.MarketNo, deal.ExtsystemId.ToString());
                if (taskMonitorDict.ContainsKey(key))
                {
                    taskMonitorDict[key].OrderFilled(deal);
                }
            }
            finally
            {
                orderMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 任务委托更新回调
        /// </summary>
        public void OrderUpdate(MEntrustData entrustData)
        {
            try
            {
                orderMutex.WaitOne();

                // Built the same way as for deals, so updates and fills for one order reach the
                // same monitor.
                string key = GetKey(entrustData.StockCode, entrustData.MarketNo, entrustData.ExtsystemId.ToString());
                if (taskMonitorDict.ContainsKey(key))
                {
                    taskMonitorDict[key].OrderUpdates(entrustData);
                }
            }
            finally
            {
                orderMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 获取内部使用key值
        /// </summary>
        private string GetKey(string stockCode, string exchangeNo, string taskId)
        {
            // For example, stock 000001 on exchange SZ in task 12 gives "000001_SZ_12".
            return string.Format("{0}_{1}_{2}", stockCode, exchangeNo, taskId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
