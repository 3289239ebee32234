// 终端做市策略接口的替身：策略 DLL 实现 IStrategy，经 IStrategyStatusListener 报告运行状态
using System.Collections.Generic;
using Alnonex.Framework.Models.Model;

namespace Alnonex.Framework.MM.Common.Interface
{
    public enum StrategyStatus
    {
        NORMAL,
        UNKNOWN,
        PROGRAM_ERROR,
        NO_SERVICE
    }

    public interface IStrategyStatusListener
    {
        void StrategyStatusChanged(TaskDataModel taskData, StrategyStatus status);
    }

    public interface IStrategy
    {
        bool Init(TaskDataModel task, Dictionary<string, AccountInfoModel> accountDict, IStrategyStatusListener listener);

        void Start();

        void Stop();
    }
}
