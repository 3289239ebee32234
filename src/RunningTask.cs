using Alnonex.Plugins.MmTrade.Model;
using Alnonex.Framework.MM.Common.Interface;

namespace Alnonex.Plugins.MmTrade.Service
{
    /// <summary>
    /// 运行中的任务
    /// </summary>
    class RunningTask
    {
        /// <summary>
        /// 任务设置
        /// </summary>
        public TaskUIModel TaskModel;

        /// <summary>
        /// 做市策略接口实体
        /// </summary>
        public IStrategy Strategy;
    }
}
