/*
 * A WPF docking panel that lists the current operator's tasks and lets the user start and stop
 * them. On first load a BackgroundWorker queries and filters the task list off the UI thread. Its
 * completion handler then builds the view model, sets it as DataContext, starts the monitor view
 * and hands it each task. The start buttons and the grid filter share one business-class rule read
 * from the view model. Unloading stops every task and the monitor, and a later load restarts only
 * the monitor.
 */
using Alnonex.AvalonDock;
using Alnonex.AvalonDock.Layout;
using Alnonex.Framework.BaseControls;
using Alnonex.Framework.CustomComponent.BaseFunction;
using Alnonex.Framework.MM.Common.Dao;
using Alnonex.Framework.MM.Common.Log;
using Alnonex.Framework.MM.Common.Utility;
using Alnonex.Framework.Models;
using Alnonex.Framework.Models.Model;
using Alnonex.Framework.SelfDevelopment;
using Alnonex.Plugins.MmTrade.Model;
using Alnonex.Plugins.MmTrade.Service;
using Alnonex.Plugins.MmTrade.ViewModel;
using Alnonex.QR.Kernel.Models;
using Alnonex.QR.Kernel.Models.Service;
using Alnonex.QR.Kernel.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Alnonex.Plugins.MmTrade
{
    /// <summary>
    /// MmTradePanel.xaml 的交互逻辑
    /// </summary>
    public partial class MmTradePanel : CustomComponentBase, IDisposable
    {
        /// <summary>
        /// Stays null until the first background load completes. Loaded treats a non-null value as
        /// a finished load, and the button and filter handlers use it unchecked.
        /// </summary>
        MmTradePanelViewModel vm;
        /// <summary>
        /// Holds the running tasks; the Unloaded handler stops all of them.
        /// </summary>
        RunningTaskService taskService;
        private readonly BackgroundWorker _backGroundWork;
        /// <summary>
        /// Written on the worker thread by DoWork and read on completion; replaced by an empty list
        /// when the query throws.
        /// </summary>
        List<TaskDataModel> myTaskList;



        public MmTradePanel()
        {
            taskService = new RunningTaskService();
            this._backGroundWork = new BackgroundWorker();
            InitializeComponent();
        }

        /// <summary>
        /// Used by the docking host; stores the anchorable and module id for the base component.
        /// </summary>
        public MmTradePanel(LayoutAnchorable layout, string moduleId)
        {
            taskService = new RunningTaskService();
            this._backGroundWork = new BackgroundWorker();
            InitializeComponent();

            this.Layout = layout;
            this.ModuleId = moduleId;
            //关闭水平滚动条
            this.IsHorizontalScrollBarVisibility = false;
        }


        /// <summary>
        /// Releases nothing; tasks and monitoring are stopped by the Unloaded handler instead.
        /// </summary>
        public void Dispose()
        {
        }


        private void CustomComponentBase_Loaded(object sender, RoutedEventArgs e)
        {

            // Runs on every load, including reloads after moving or re-docking.
            logView.InitLogView();

            // 移动或重新停靠后再次加载：任务列表已在查询或已加载，只恢复卸载时停止的监控
            if (vm != null)
            {
                monitorView.StartMonitor();
                return;
            }
            // A second Loaded while the query is still running returns here. This avoids attaching
            // the handlers twice and calling RunWorkerAsync while busy, which throws.
            if (this._backGroundWork.IsBusy)
            {
                return;
            }

            this._backGroundWork.WorkerReportsProgress = true;
            this._backGroundWork.WorkerSupportsCancellation = false;
            this._backGroundWork.DoWork += this._backGroundWork_DoWork;
            this._backGroundWork.RunWorkerCompleted += this._backGroundWork_RunWorkerCompleted;
            this._backGroundWork.RunWorkerAsync();
            // Logged once the query has been started, not when it finishes.
            LoggerHelper.StrategyLogger.Trace("做市经纪人初始化成功");
        }

        /// <summary>
        /// Runs after DoWork finishes, whether it succeeded or threw.
        /// </summary>
        private void _backGroundWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork or GetMyTaskList arrives here; the empty list lets the
            // view model and the loop below proceed with no tasks.
            if (e.Error != null)
            {
                TaskLogger.Fatal(0, String.Format("获取任务列表失败：{0}", e.Error.Message));
                myTaskList = new List<TaskDataModel>();
            }

            //加载界面信息
            this.Dispatcher.Invoke(DispatcherPriority.Background,
                    new Action(() =>
                    {
                        // 初始化控制面板
                        vm = new MmTradePanelViewModel(myTaskList);
                        this.DataContext = vm;
                    }));

            // Invoke blocks until its delegate has run, so vm and DataContext exist before
            // monitoring starts and before tasks are added.
            monitorView.StartMonitor();


            foreach (var task in myTaskList)
            {
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Background,
                        new Action(() =>
                        {
                            // 初始化监控面板
                            this.monitorView.AddTask(task);
                        }));
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so no UI objects are touched here.
        /// </summary>
        private void _backGroundWork_DoWork(object sender, DoWorkEventArgs e)
        {
            //查询任务列表
            this.myTaskList = GetMyTaskList();
        }

        /// <summary>
        /// Reads all tasks from the DAO and keeps those the current operator may run; a DAO error
        /// is logged and filtering still continues.
        /// </summary>
        List<TaskDataModel> GetMyTaskList()
        {
            List<TaskDataModel> taskList;
            TaskStrategyDao myStrategyDao = new TaskStrategyDao();
            ErrorInfo errorInfo = myStrategyDao.GetTaskList(out taskList);
            if (errorInfo.ErrorNo != 0)
            {
                TaskLogger.Fatal(0, String.Format("获取任务列表失败：{0}", errorInfo.ErrorMessage));
            }

            List<TaskDataModel> myTaskList = new List<TaskDataModel>();
            string myOperatorNo = QRAccountUtil.GetCurrentOperator();
            foreach (var task in taskList)
            {
                // Keeps a task only if BusinClass is neither '6' nor 'a' and TaskStatus is '1'; a
                // task with BusinClass '6' is dropped even when the operator matches.
                if (task.BusinClass != '6'
                    && task.BusinClass != 'a'
                    && task.TaskStatus == '1')
                {
                    // Operator numbers are compared by string equality; the break adds a task once
                    // even if the operator is listed twice.
                    foreach (var myOperator in task.OperatorList)
                    {
                        if (myOperatorNo == myOperator)
                        {
                            myTaskList.Add(task);
                            break;
                        }
                    }
                }
            }
            return myTaskList;
        }


        /// <summary>
        /// Also fires when the panel is moved or re-docked. Tasks stopped here are not restarted by
        /// the next Loaded, which only resumes the monitor.
        /// </summary>
        private void CustomComponentBase_Unloaded(object sender, RoutedEventArgs e)
        {
            this.taskService.StopAllTasks();
            this.monitorView.StopMonitor();
            LoggerHelper.StrategyLogger.Trace("做市经纪人销毁资源！");
        }


        private void Button_Start_Task(object sender, RoutedEventArgs e)
        {
            // Collects the selected tasks that pass the business-class rule into a comma-separated
            // list for the confirmation text.
            List<TaskUIModel> taskUIModelList = vm.GetSelectedTask();
            if (taskUIModelList.Count() == 0)
            {
                MessageLightDialog.ShowTip("您没有选择任何做市策略，请重新选择", "做市经纪人", MessageBoxButton.OK);
                return;
            }


            StringBuilder sb = new StringBuilder();
            foreach (var taskUIModel in taskUIModelList)
            {
                if (IsBusinClassSelected(taskUIModel.Task))
                {
                    if (sb.Length == 0)
                    {
                        sb.Append(taskUIModel.Task.TaskName);
                    }
                    else
                    {
                        sb.Append("，");
                        sb.Append(taskUIModel.Task.TaskName);
                    }
                }
            }
            // Example: A (class '1') and B (class '2') are selected with filter {"1"}, so the
            // prompt lists "A" and only A is started; if no selected task passes the rule, the
            // list is empty.
            MessageBoxResult msgResult = MessageLightDialog.ShowConfirm("是否启动以下策略服务：\n" + sb.ToString() + "？\n\n（切勿在券商交易时间运行掉期做市策略）", "做市经纪人");
            // Only Cancel or a closed dialog (None) aborts; any other result continues.
            if (msgResult == MessageBoxResult.Cancel || msgResult == MessageBoxResult.None)
            {
                return;
            }

            foreach (var taskUIModel in taskUIModelList)
            {
                if (IsBusinClassSelected(taskUIModel.Task))
                {
                    StartTask(taskUIModel);
                }
            }
        }


        /// <summary>
        /// Stops every selected task with no business-class check, unlike starting.
        /// </summary>
        private void Button_Stop_Task(object sender, RoutedEventArgs e)
        {
            List<TaskUIModel> taskUIModelList = vm.GetSelectedTask();
            foreach (var taskUIModel in taskUIModelList)
            {
                taskService.StopTask(taskUIModel);
            }
            if (taskUIModelList.Count() == 0)
            {
                MessageLightDialog.ShowTip("您没有选择任何做市策略，请重新选择", "做市经纪人", MessageBoxButton.OK);
                return;
            }
        }

        /// <summary>
        /// Starts each item in ActiveTaskList that passes the business-class rule, after one
        /// confirmation.
        /// </summary>
        private void Button_Start_AllTask(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msgResult = MessageLightDialog.ShowConfirm("是否启动所有做市策略服务（切勿在券商交易时间运行掉期做市策略）？", "做市经纪人");
            if (msgResult == MessageBoxResult.Cancel || msgResult == MessageBoxResult.None)
            {
                return;
            }

            foreach (TaskUIModel taskUIModel in this.vm.ActiveTaskList)
            {
                if (IsBusinClassSelected(taskUIModel.Task))
                {
                    StartTask(taskUIModel);
                }
            }
        }

        /// <summary>
        /// An empty selection means no filter and accepts every task. Otherwise the task's char
        /// BusinClass is compared as a string with each item's Value, so '3' matches "3".
        /// </summary>
        private bool IsBusinClassSelected(TaskDataModel task)
        {
            ComboxItem combox = this.vm.SelectedBusinClass.Find(obj => obj.Value == task.BusinClass.ToString());
            if (combox != null || this.vm.SelectedBusinClass.Count() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops every task the service holds, ignoring selection and filter.
        /// </summary>
        private void Button_Stop_AllTask(object sender, RoutedEventArgs e)
        {
            this.taskService.StopAllTasks();
        }

        /// <summary>
        /// Re-reads the task by id so the service starts with the stored data rather than the copy
        /// loaded at startup. On a DAO error or a null task it logs under the task id and does not
        /// start.
        /// </summary>
        private void StartTask(TaskUIModel taskUIModel)
        {
            //获取最新任务信息
            TaskDataModel task;
            TaskStrategyDao myStrategyDao = new TaskStrategyDao();
            ErrorInfo errorInfo = myStrategyDao.GetTask(taskUIModel.Task.TaskId, out task);
            if (errorInfo.HasError() || task == null)
            {
                TaskLogger.Fatal(taskUIModel.Task.TaskId, String.Format("获取任务列表失败：{0}", errorInfo.ErrorMessage));
                return;
            }

            taskUIModel.Task = task;
            // The monitor row is refreshed only when the service returns true.
            bool isTaskExist = this.taskService.StartTask(taskUIModel);

            if (isTaskExist)
            {
                this.monitorView.UpdateTask(task);
            }
        }

        private void CheckAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox == null)
            {
                return;
            }

            // A third-state (null) IsChecked is treated as unchecked.
            if (checkbox.IsChecked.HasValue)
            {

                this.vm.SelectAllClicked(checkbox.IsChecked.Value);
            }
            else
            {
                this.vm.SelectAllClicked(false); 
            }
        }

        private void Button_SelectAll(object sender, RoutedEventArgs e)
        {
            this.vm.SelectAllClicked(true);
        }

        private void Button_ReverseSelect(object sender, RoutedEventArgs e)
        {
            this.vm.ReverseSelect();
        }

        /// <summary>
        /// After a row checkbox click, syncs the header checkbox found by name in the grid's visual
        /// tree; nothing changes if that checkbox isn't found.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool bCheched = vm.IsAllTaskSelected();
            CheckBox headerCheckBox = VisualTreeUtil.GetVisualChild<CheckBox>(this.taskDg, v => v.Name == "CheckBoxAll");
            if (headerCheckBox != null)
            {
                headerCheckBox.IsChecked = bCheched;
            }
        }

        /// <summary>
        /// Refresh re-runs CollectionViewSource_Filter on every item for the new combo selection.
        /// </summary>
        private void HsComboBox_Checked(object sender, HSUCF.WPF.Controls.HsCheckedEventArgs e)
        {
            // 刷新过滤器
            (this.outGrid.Resources["outterCVSource"] as CollectionViewSource).View.Refresh();
        }

        /// <summary>
        /// Applies the same rule as IsBusinClassSelected, so the visible rows match the tasks the
        /// start buttons will accept.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {

            if (this.vm.SelectedBusinClass.Count() == 0)
            {
                e.Accepted = true; //Accept for filter
                return;
            }

            TaskUIModel task = e.Item as TaskUIModel;
            ComboxItem combox = this.vm.SelectedBusinClass.Find(obj => obj.Value == task.Task.BusinClass.ToString());
            if (combox != null)
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;//Not accept for filter       
        }

        #region 内部方法

        /// <summary>
        /// Broadcasts the selected task's id on the default MvvmLight messenger to recipients of
        /// SelectedTaskInfo; cells not backed by a TaskUIModel send nothing.
        /// </summary>
        private void taskDg_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var detail = taskDg.SelectedItem as TaskUIModel;
            if (detail != null)
            {
                var item = new SelectedTaskInfo
                {
                    TaskId = detail.Task.TaskId
                };
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(item);
            }
        }
        #endregion 内部方法
    }
}
