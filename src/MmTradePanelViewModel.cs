/*
 * Builds the state behind a task selection panel. The constructor keeps only tasks whose status is
 * '1', wraps each in an unselected TaskUIModel marked executable, and fills a fixed list of five
 * business class choices. The selection methods then read or flip IsSelected on those same wrapped
 * models, so GetSelectedTask reflects whatever SelectAllClicked, ReverseSelect or the view last
 * set. No property setter raises PropertyChanged; OnPropertyChanged fires only when a caller
 * invokes it.
 */
using Alnonex.Framework.Models;
using Alnonex.Framework.Models.Model;
using Alnonex.Plugins.MmTrade.Model;
using System.ComponentModel;
using System.Collections.Generic;

namespace Alnonex.Plugins.MmTrade.ViewModel
{
    /// <summary>
    /// 做市主视图模型
    /// </summary>
    public class MmTradePanelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 选中的业务类型集合
        /// </summary>
        private List<ComboxItem> _seletedBusinClass;
        /// <summary>
        /// Business class items picked in the view; starts as an empty list.
        /// </summary>
        public List<ComboxItem> SelectedBusinClass
        {
            get
            {
                return _seletedBusinClass;
            }
            set
            {
                _seletedBusinClass = value;
            }
        }

        /// <summary>
        /// 做市业务类型集合
        /// </summary>
        private List<ComboxItem> _businClassList;
        /// <summary>
        /// Filled in the constructor with the five class codes.
        /// </summary>
        public List<ComboxItem> BusinClassList
        {
            get
            {
                return _businClassList;
            }
            set
            {
                _businClassList = value;
            }
        }

        /// <summary>
        /// 激活的做市任务集合
        /// </summary>
        private List<TaskUIModel> _activeTaskLlist;
        /// <summary>
        /// The private setter discards its value, so the list reference is fixed after
        /// construction.
        /// </summary>
        public List<TaskUIModel> ActiveTaskList
        {
            get
            {
                return _activeTaskLlist;
            }
            private set
            {
            }
        }

        /// <summary>
        /// A null task list throws when the foreach enumerates it.
        /// </summary>
        public MmTradePanelViewModel(List<Alnonex.Framework.Models.Model.TaskDataModel> myTaskList)
        {
            _seletedBusinClass = new List<ComboxItem>();
            _businClassList = new List<ComboxItem>();
            _activeTaskLlist = new List<TaskUIModel>();
            foreach (var task in myTaskList)
            {
                // Only status '1' tasks are listed; every other status is skipped entirely.
                if (task.TaskStatus == '1')
                {
                    TaskUIModel uiModel = new TaskUIModel()
                    {
                        Task = task,
                        IsSelected = false
                    };
                    // Runs before the model is added, so every listed task enters with
                    // TaskExecutable already set.
                    CheckTaskData(uiModel);
                    _activeTaskLlist.Add(uiModel);
                }
            }

            // Each item pairs the display name looked up for a class code with that code as a
            // one-character string, e.g. code '1' gives Value "1".
            _businClassList.Add(new ComboxItem { DisplayName = DisplayMean.DisplayMeans.GetTaskClass('1').DisplayName, Value = '1'.ToString() });
            _businClassList.Add(new ComboxItem { DisplayName = DisplayMean.DisplayMeans.GetTaskClass('2').DisplayName, Value = '2'.ToString() });
            _businClassList.Add(new ComboxItem { DisplayName = DisplayMean.DisplayMeans.GetTaskClass('3').DisplayName, Value = '3'.ToString() });
            _businClassList.Add(new ComboxItem { DisplayName = DisplayMean.DisplayMeans.GetTaskClass('4').DisplayName, Value = '4'.ToString() });
            _businClassList.Add(new ComboxItem { DisplayName = DisplayMean.DisplayMeans.GetTaskClass('5').DisplayName, Value = '5'.ToString() });
        }

        /// <summary>
        /// Returns a new list that shares the same model objects, in list order; it is empty when
        /// none is selected.
        /// </summary>
        public List<TaskUIModel> GetSelectedTask()
        {
            List<TaskUIModel> selectedTask = new List<TaskUIModel>();
            foreach (var task in _activeTaskLlist)
            {
                if (task.IsSelected)
                {
                    selectedTask.Add(task);
                }
            }
            return selectedTask;
        }

        /// <summary>
        /// Stops at the first unselected task; an empty task list returns true.
        /// </summary>
        public bool IsAllTaskSelected()
        {
            foreach (var task in _activeTaskLlist)
            {
                if (task.IsSelected == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets every task to the same flag, so calling with true and then false clears all
        /// selections.
        /// </summary>
        public void SelectAllClicked(bool selectAll)
        {
            foreach (var task in _activeTaskLlist)
            {
                task.IsSelected = selectAll;
            }
        }

        /// <summary>
        /// Flips each flag independently, e.g. two selected and one unselected become one selected
        /// and two unselected.
        /// </summary>
        public void ReverseSelect()
        {
            foreach (var task in _activeTaskLlist)
            {
                task.IsSelected = !task.IsSelected;
            }
        }

        /// <summary>
        /// Sets TaskExecutable to true for every task, whatever its data.
        /// </summary>
        private void CheckTaskData(TaskUIModel taskModel)
        {
            taskModel.TaskExecutable = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
