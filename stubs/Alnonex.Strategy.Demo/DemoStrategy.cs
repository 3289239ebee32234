// 做市策略 DLL 的替身：RunningTaskService 从 PlugIn\MmTrade\BuiltinStrategy\ 加载它；不下单，只报告运行正常
using System.Collections.Generic;
using Alnonex.Framework.MM.Common.Interface;
using Alnonex.Framework.Models.Model;

namespace Alnonex.Strategy.Demo
{
    public class DemoStrategy : IStrategy
    {
        private TaskDataModel task;
        private IStrategyStatusListener listener;

        public bool Init(TaskDataModel task, Dictionary<string, AccountInfoModel> accountDict, IStrategyStatusListener listener)
        {
            this.task = task;
            this.listener = listener;
            return true;
        }

        public void Start()
        {
            listener.StrategyStatusChanged(task, StrategyStatus.NORMAL);
        }

        public void Stop()
        {
        }
    }
}
