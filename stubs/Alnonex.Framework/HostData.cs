// 终端基础数据与任务服务的替身：操作员、任务、证券、基金、账户和业务类型名称都读自程序目录下的 host-data.json
using System;
using System.Collections.Generic;
using System.IO;
using Alnonex.Framework.BaseModels.Models;
using Alnonex.Framework.MM.Common.DataModel;
using Alnonex.Framework.Models;
using Alnonex.Framework.Models.Model;
using Alnonex.Framework.SelfDevelopment.BaseFunction;
using Alnonex.Framework.SelfDevelopment.Models;
using Alnonex.QR.Kernel.Models.Service;
using Newtonsoft.Json;

namespace Alnonex.Framework.Models
{
    internal class HostData
    {
        public string Operator { get; set; }
        public List<TaskDataModel> Tasks { get; set; }
        public List<MBaseStockInfo> Stocks { get; set; }
        public List<MFundInfo> Funds { get; set; }
        public List<MInvestUnit> Units { get; set; }
        public List<AccountInfoModel> Accounts { get; set; }
        public Dictionary<string, string> BusinClassNames { get; set; }

        public static HostData Read()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host-data.json");
            return JsonConvert.DeserializeObject<HostData>(File.ReadAllText(path));
        }
    }

    public class DisplayMean
    {
        public static readonly DisplayMean DisplayMeans = new DisplayMean();

        /// <summary>
        /// 业务类型的显示名称
        /// </summary>
        public ComboxItem GetTaskClass(char businClass)
        {
            string displayName;
            HostData.Read().BusinClassNames.TryGetValue(businClass.ToString(), out displayName);
            return new ComboxItem { DisplayName = displayName, Value = businClass.ToString() };
        }
    }
}

namespace Alnonex.Framework.MM.Common.Dao
{
    public class TaskStrategyDao
    {
        public ErrorInfo GetTaskList(out List<TaskDataModel> taskList)
        {
            taskList = HostData.Read().Tasks;
            return new ErrorInfo();
        }

        public ErrorInfo GetTask(int taskId, out TaskDataModel task)
        {
            task = HostData.Read().Tasks.Find(t => t.TaskId == taskId);
            if (task == null)
            {
                return new ErrorInfo { ErrorNo = -1, ErrorMessage = string.Format("任务{0}不存在", taskId) };
            }
            return new ErrorInfo();
        }
    }
}

namespace Alnonex.Framework.MM.Common.Utility
{
    public static class QRAccountUtil
    {
        public static string GetCurrentOperator()
        {
            return HostData.Read().Operator;
        }

        /// <summary>
        /// 取合约所在交易所、该业务类型的交易账户
        /// </summary>
        public static ErrorInfo GetAccountInfoByStockCode(string stockCode, string exchangeNo, char businClass, ref AccountInfoModel account)
        {
            AccountInfoModel found = HostData.Read().Accounts.Find(a => a.ExchangeNo == exchangeNo && a.BusinClass == businClass);
            if (found == null)
            {
                return new ErrorInfo { ErrorNo = -1, ErrorMessage = string.Format("交易所{0}没有业务类型{1}的账户", exchangeNo, businClass) };
            }
            account = found;
            return new ErrorInfo();
        }
    }

    public static class InstrumentUtil
    {
        public static int GetDecimalPlaces(string stockCode, string exchangeNo)
        {
            List<MBaseStockInfo> stockInfo = BaseInfo.QueryStockInfo(stockCode, exchangeNo);
            return stockInfo.Count > 0 ? stockInfo[0].DecimalPlaces : 3;
        }
    }
}

namespace Alnonex.Framework.SelfDevelopment.BaseFunction
{
    public static class BaseInfo
    {
        public static List<MBaseStockInfo> QueryStockInfo(string stockCode, string exchangeNo)
        {
            return HostData.Read().Stocks.FindAll(s => s.StockCode == stockCode && s.ExchangeNo == exchangeNo);
        }

        public static List<MFundInfo> QueryFundInfo()
        {
            return HostData.Read().Funds;
        }

        public static List<MInvestUnit> QueryUnitInfo(int fundId)
        {
            return HostData.Read().Units.FindAll(u => u.FundId == fundId);
        }
    }
}
