/*
 * Shows task log messages received through the MvvmLight messenger in three lists: info, error and
 * risk. Each message is first written to the strategy logger with its task id prefixed. On the UI
 * thread it is then routed by level into a capped, newest-first backing list and a bound display
 * collection. A selected task id and one checkbox flag per list decide which entries the display
 * collection shows. The value converters below turn a log level into a label or a brush, and a
 * numeric value into a width for the XAML bindings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Alnonex.Framework.MM.Common.Log;
using GalaSoft.MvvmLight.Messaging;
using Alnonex.Plugins.MmTrade.Model;
using Alnonex.QR.Kernel.Utility;

namespace Alnonex.Plugins.MmTrade.View
{
    /// <summary>
    /// MmLogView.xaml 的交互逻辑
    /// </summary>
    public partial class MmLogView : UserControl
    {
        /// <summary>
        /// Each category keeps two lists. The private List holds up to MaxLogNum of the newest
        /// entries for every task. The bound ObservableCollection holds the subset that passes the
        /// current filter, and it is rebuilt from the List when the filter changes.
        /// </summary>
        List<TaskLogData> _infoDataList;
        ObservableCollection<TaskLogData> LogInfoDataList;
        List<TaskLogData> _errorDataList;
        ObservableCollection<TaskLogData> LogErrorDataList;
        List<TaskLogData> _riskDataList;
        ObservableCollection<TaskLogData> LogRiskDataList;
        /// <summary>
        /// Both the backing and the displayed list of each category are trimmed to this many
        /// entries.
        /// </summary>
        const int MaxLogNum = 200;

        /// <summary>
        /// -1 means no task is selected, and then the filter lets every entry through.
        /// </summary>
        int SelectedTaskId;             //当前选择的执行的Task
        /// <summary>
        /// When a flag is false, its list shows all tasks even while a task is selected.
        /// </summary>
        bool showCurTaskInfoLog;        //是否显示监控Task的正常日志
        bool showCurTaskErrorLog;       //是否显示监控Task的错误日志
        bool showCurTaskRiskLog;        //是否显示监控Task的风险日志

        public MmLogView()
        {
            _infoDataList = new List<TaskLogData>();
            LogInfoDataList = new ObservableCollection<TaskLogData>();

            _errorDataList = new List<TaskLogData>();
            LogErrorDataList = new ObservableCollection<TaskLogData>();

            _riskDataList = new List<TaskLogData>();
            LogRiskDataList = new ObservableCollection<TaskLogData>();

            SelectedTaskId = -1;     //初始化为-1

            InitializeComponent();
        }

        /// <summary>
        /// Call this after the constructor, once InitializeComponent has created the lists. Until
        /// it runs, no messages are received and nothing is bound. Passing this as recipient lets
        /// UserControl_Unloaded remove exactly these two handlers.
        /// </summary>
        public void InitLogView()
        {
            //注册接收日志的方法
            Messenger.Default.Register<TaskLogData>(this, TaskLog);

            //注册接收选择task修改事件的方法
            Messenger.Default.Register<SelectedTaskInfo>(this, SelectedTaskChanged);

            //数据源列表绑定
            logInfoList.ItemsSource = LogInfoDataList;
            errorLogList.ItemsSource = LogErrorDataList;
            riskLogList.ItemsSource = LogRiskDataList;
        }

        private void SelectedTaskChanged(SelectedTaskInfo taskInfo)
        {
            // Only flagged lists are rebuilt, because an unflagged list already shows every task
            // and its content does not depend on SelectedTaskId.
            SelectedTaskId = taskInfo.TaskId;           //修改当前的taskid

            //判断日志是否显示当前task相关的日志，如果是，则重新刷新界面日志
            if (showCurTaskInfoLog)
            {
                filterTaskLog(LogInfoDataList, _infoDataList, showCurTaskInfoLog);
            }
            if (showCurTaskErrorLog)
            {
                filterTaskLog(LogErrorDataList, _errorDataList, showCurTaskErrorLog);
            }
            if (showCurTaskRiskLog)
            {
                filterTaskLog(LogRiskDataList, _riskDataList, showCurTaskRiskLog);
            }
        }

        private void TaskLog(TaskLogData logData)
        {
            // For example, TaskId 3 with Data "order sent" gives "TaskId[3]:order sent".
            string strLog = string.Format("TaskId[{0}]:{1}", logData.TaskId, logData.Data);
            switch (logData.Level)
            {
                case TaskLogLevel.Debug:
                    LoggerHelper.StrategyLogger.Debug(strLog);
                    break;
                case TaskLogLevel.Normal:
                    LoggerHelper.StrategyLogger.Info(strLog);
                    break;
                case TaskLogLevel.Warning:
                    LoggerHelper.StrategyLogger.Warn(strLog);
                    break;
                case TaskLogLevel.Error:
                    LoggerHelper.StrategyLogger.Error(strLog);
                    break;
                case TaskLogLevel.Fatal:
                    LoggerHelper.StrategyLogger.Fatal(strLog);
                    break;
                // Risk entries are written to the logger at Fatal level but are displayed in their
                // own risk list.
                case TaskLogLevel.Risk:
                    LoggerHelper.StrategyLogger.Fatal(strLog);
                    break;
            }

            // Data is overwritten so that the displayed text carries the task prefix too.
            logData.Data = strLog;
            // The list changes are queued on the Dispatcher so the bound collections are only
            // modified on the UI thread.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (logData.Level == TaskLogLevel.Error || logData.Level == TaskLogLevel.Fatal)            //错误日志
                {
                    newTaskLog(LogErrorDataList, _errorDataList, showCurTaskErrorLog, logData);
                }
                else if (logData.Level == TaskLogLevel.Risk)            //风险日志
                {
                    newTaskLog(LogRiskDataList, _riskDataList, showCurTaskRiskLog, logData);
                }
                else if(logData.Level != TaskLogLevel.Debug)            //除开Debug的日志，其他的日志都加入到normal中
                {
                    newTaskLog(LogInfoDataList, _infoDataList, showCurTaskInfoLog, logData);
                }
            }));
        }

        /// <summary>
        /// Both lists are newest-first, because entries are inserted at index 0. The backing list
        /// always takes the entry, and the displayed list takes it only if it passes the task
        /// filter.
        /// </summary>
        private void newTaskLog(ObservableCollection<TaskLogData> filterLog, List<TaskLogData> allLog, bool showCurTaskIdLog, TaskLogData log)
        {
 	        //插入原始记录
            allLog.Insert(0, log);
            
            //如果大于最大数量，则需要移除超出的部分（预先存储的记录大于最大值）
            if (allLog.Count > MaxLogNum)
            {
                // Removing one oldest entry is enough, because each call adds exactly one.
                allLog.RemoveAt(allLog.Count - 1);
            }

            //加入到界面日志数据集
            if (SelectedTaskId == -1 || SelectedTaskId == log.TaskId || !showCurTaskIdLog)
            {
                filterLog.Insert(0, log);
            }

            //如果大于最大数量，则需要移除超出的部分（界面日志总是最大值）
            if (filterLog.Count > MaxLogNum)
            {
                filterLog.RemoveAt(filterLog.Count - 1);
            }
        }

        //根据TaskId过滤日志
        private void filterTaskLog(ObservableCollection<TaskLogData> dest, List<TaskLogData> src, bool showCurTaskIdLog)
        {
            // The rebuild keeps src's newest-first order and applies the same test as newTaskLog.
            // Since src holds at most MaxLogNum entries, dest does too.
            dest.Clear();

            foreach (TaskLogData taskLog in src)
            {
                if ((SelectedTaskId == -1) || (SelectedTaskId == taskLog.TaskId) || !showCurTaskIdLog)
                {
                    dest.Add(taskLog);
                }
            }
        }

        //清楚界面正常的日志
        private void btnClear_InfoLog(object sender, RoutedEventArgs e)
        {
            // The backing list is cleared as well, so a later refilter cannot bring the entries
            // back.
            _infoDataList.Clear();
            LogInfoDataList.Clear();
        }

        //清楚界面错误日志
        private void btnClear_ErrorLog(object sender, RoutedEventArgs e)
        {
            _errorDataList.Clear();
            LogErrorDataList.Clear();
        }

        //清除界面风险日志
        private void btnClear_RiskLog(object sender, RoutedEventArgs e)
        {
            _riskDataList.Clear();
            LogRiskDataList.Clear();
        }

        private void CheckBox_Click_Info(object sender, RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            // A null IsChecked (the indeterminate state) is treated as unchecked.
            if (ck.IsChecked.HasValue)          //有效值
            {
                showCurTaskInfoLog = ck.IsChecked.Value;
            }
            else
            {
                showCurTaskInfoLog = false;
            }

            // The displayed list is rebuilt at once, so the new flag also applies to entries
            // already received.
            filterTaskLog(LogInfoDataList, _infoDataList, showCurTaskInfoLog);
        }

        private void CheckBox_Click_Error(object sender, RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            if (ck.IsChecked.HasValue)          //有效值
            {
                showCurTaskErrorLog = ck.IsChecked.Value;
            }
            else
            {
                showCurTaskErrorLog = false;
            }

            filterTaskLog(LogErrorDataList, _errorDataList, showCurTaskErrorLog);
        }

        private void CheckBox_Click_Risk(object sender, RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            if (ck.IsChecked.HasValue)          //有效值
            {
                showCurTaskRiskLog = ck.IsChecked.Value;
            }
            else
            {
                showCurTaskRiskLog = false;
            }

            filterTaskLog(LogRiskDataList, _riskDataList, showCurTaskRiskLog);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This removes the handlers added in InitLogView, so the messenger no longer calls
            // into this control.
            Messenger.Default.Unregister<TaskLogData>(this, TaskLog);
            Messenger.Default.Unregister<SelectedTaskInfo>(this, SelectedTaskChanged);
        }
    }

    //자동 크기 변경 처리
    public class ConvertLogWidth : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value goes through Convert.ToInt32, then 150 is subtracted. Inputs below
            // 150 give a negative result.
            return System.Convert.ToInt32(value) - 150;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new System.NotSupportedException();
        }
    }

    public class ConvertLogLevel : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enum.ToObject accepts either the enum value or its underlying integer. The grouping
            // matches the routing in TaskLog, so each label agrees with the list it appears in.
            switch ((TaskLogLevel)System.Enum.ToObject(typeof(TaskLogLevel), value))
            {
                case TaskLogLevel.Risk:
                    return "Risk";
                case TaskLogLevel.Fatal:
                case TaskLogLevel.Error:
                    return "Error";
                default:
                    return "Info";
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    public class ConvertLogLevelColor : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This uses the same grouping as ConvertLogLevel, and a new brush is created on every
            // call.
            switch ((TaskLogLevel)System.Enum.ToObject(typeof(TaskLogLevel), value))
            {
                case TaskLogLevel.Risk:
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(241, 241, 1));
                case TaskLogLevel.Fatal:
                case TaskLogLevel.Error:
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 50, 50));
                default:
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 153, 255));
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
