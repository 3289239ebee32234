/*
 * Wraps a TaskDataModel as a bindable row for a task list, with selection, run state, status text
 * and a comma-joined list of the task's stock codes. RunningTaskService sets ExecState to '1'
 * after a successful start, and back to '0' with TaskInfo cleared on stop. It also writes strategy
 * status text into TaskInfo.
 */
using Alnonex.Framework.Models.Model;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Alnonex.Plugins.MmTrade.Model
{
    public class TaskUIModel : INotifyPropertyChanged
    {
        #region 属性定义
        private bool _isSelected = false;           // 任务是否执行
        private bool _taskExecutable = false;       // 任务是否可执行
        private TaskDataModel _task = null;
        private string _taskInfo = "";
        private string _mmInstrumentList = "";
        private char _execState = '0';
        #endregion

        #region 属性
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // 通知界面更新
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 表示任务是否可开启
        /// </summary>
        public bool TaskExecutable
        {
            get { return _taskExecutable; }
            set
            {
                _taskExecutable = value;
            }
        }

        /// <summary>
        /// The value and its InstrumentList must be non-null, since the setter reads InstrumentList
        /// at once; MmInstrumentList is rebuilt only here, and no change notification is raised for
        /// either property.
        /// </summary>
        public TaskDataModel Task
        {
            get { return _task; }
            set
            {
                _task = value;
                StringBuilder sb = new StringBuilder();
                // Puts a comma before every code but the first: codes X1 and X2 give "X1,X2", a
                // single code gives just that code, and an empty list gives "".
                Boolean isCommaNeeded = false;

                foreach (InstrumentFields field in _task.InstrumentList)
                {
                    if (isCommaNeeded)
                    {
                        sb.Append(',');
                    }
                    sb.Append(field.StockCode);
                    isCommaNeeded = true;
                }
                _mmInstrumentList = sb.ToString();
            }
        }

        public string TaskInfo
        {
            get { return _taskInfo; }
            set
            {
                // Notifies only on a real change, so identical status text written again does not
                // refresh the view.
                if (value != _taskInfo)
                {
                    _taskInfo = value;
                    OnPropertyChanged("TaskInfo");
                }
            }
        }

        public string MmInstrumentList
        {
            get
            {
                return _mmInstrumentList;
            }
            private set
            {
            }
        }

        /// <summary>
        /// RunningTaskService writes '0' for stopped and '1' for started; unlike TaskInfo, every
        /// set notifies even when the value is unchanged.
        /// </summary>
        public char ExecState
        {
            get { return _execState; }
            set
            {
                _execState = value;
                OnPropertyChanged("ExecState");
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
