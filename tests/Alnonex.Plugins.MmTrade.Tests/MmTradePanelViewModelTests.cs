/*
 * Checks the panel view model built from the task list that TaskStrategyDao reads from
 * host-data.json. It covers which tasks are listed as executable, how select all, reverse select
 * and the selected set work together, and the business classes named by the host data.
 */
using System.Collections.Generic;
using System.Linq;
using Alnonex.Framework.MM.Common.Dao;
using Alnonex.Framework.Models.Model;
using Alnonex.Plugins.MmTrade.ViewModel;
using Xunit;

namespace Alnonex.Plugins.MmTrade.Tests
{
    public class MmTradePanelViewModelTests
    {
        private readonly MmTradePanelViewModel vm;

        public MmTradePanelViewModelTests()
        {
            // xUnit makes a new instance for each test, so each test gets a fresh view model with
            // nothing selected.
            List<TaskDataModel> taskList;
            new TaskStrategyDao().GetTaskList(out taskList);
            vm = new MmTradePanelViewModel(taskList);
        }

        private int[] SelectedTaskIds()
        {
            return vm.GetSelectedTask().Select(t => t.Task.TaskId).ToArray();
        }

        [Fact]
        public void ListsTheActiveTasksAsExecutable()
        {
            Assert.Equal(new[] { 101, 102, 104, 105, 106, 107, 108 }, vm.ActiveTaskList.Select(t => t.Task.TaskId));
            Assert.All(vm.ActiveTaskList, t => Assert.True(t.TaskExecutable));
            // The second listed task's instruments are joined by a comma with no space.
            Assert.Equal("159915,159919", vm.ActiveTaskList[1].MmInstrumentList);
        }

        [Fact]
        public void SelectAllReverseAndSelectedTasks()
        {
            Assert.Empty(SelectedTaskIds());

            vm.ActiveTaskList[0].IsSelected = true;
            // Reversing after selecting only task 101 selects the other six and leaves 101 out.
            vm.ReverseSelect();
            Assert.Equal(new[] { 102, 104, 105, 106, 107, 108 }, SelectedTaskIds());
            Assert.False(vm.IsAllTaskSelected());

            vm.SelectAllClicked(true);
            Assert.True(vm.IsAllTaskSelected());
            Assert.Equal(7, SelectedTaskIds().Length);

            vm.SelectAllClicked(false);
            Assert.Empty(SelectedTaskIds());
        }

        [Fact]
        public void BusinessClassesAreNamedByTheHost()
        {
            Assert.Equal(new[] { "ETF做市", "基金做市", "债券做市", "股票做市", "期权做市" }, vm.BusinClassList.Select(c => c.DisplayName));
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, vm.BusinClassList.Select(c => c.Value));
            Assert.Empty(vm.SelectedBusinClass);
        }
    }
}
