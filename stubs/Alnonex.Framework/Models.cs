// 终端数据模型的替身：只含插件用到的字段
using System;
using System.Collections.Generic;

namespace Alnonex.Framework.Models
{
    /// <summary>
    /// 委托
    /// </summary>
    public class MEntrustData
    {
        public string StockCode { get; set; }
        public string MarketNo { get; set; }
        public int ExtsystemId { get; set; }
        public int EntrustNo { get; set; }
        public string EntrustDirection { get; set; }
        public string EntrustState { get; set; }
        public double EntrustPrice { get; set; }
        public double EntrustAmount { get; set; }
    }

    /// <summary>
    /// 成交
    /// </summary>
    public class MEntrustDeal
    {
        public string StockCode { get; set; }
        public string MarketNo { get; set; }
        public int ExtsystemId { get; set; }
        public int EntrustNo { get; set; }
        public string EntrustDirection { get; set; }
        public string EntrustState { get; set; }
        public double DealAmount { get; set; }
    }

    public class ComboxItem
    {
        public string DisplayName { get; set; }
        public string Value { get; set; }
    }
}

namespace Alnonex.Framework.Models.Model
{
    public class TaskDataModel
    {
        public int TaskId { get; set; }
        public string TaskName { get; set; }
        public char BusinClass { get; set; }
        public char TaskStatus { get; set; }
        public int StrategyId { get; set; }
        public string StrategyName { get; set; }
        public StrategyBaseInfo StrategyBaseInfo { get; set; }
        public List<InstrumentFields> InstrumentList { get; set; } = new List<InstrumentFields>();
        public List<string> OperatorList { get; set; } = new List<string>();
    }

    public class StrategyBaseInfo
    {
        public string StrategyDllName { get; set; }
        public string StrategyEntry { get; set; }
    }

    public class InstrumentFields
    {
        public string StockCode { get; set; }
        public string ExchangeNo { get; set; }
    }

    /// <summary>
    /// 交易账户：按交易所和业务类型区分
    /// </summary>
    public class AccountInfoModel
    {
        public string ExchangeNo { get; set; }
        public char BusinClass { get; set; }
    }
}

namespace Alnonex.Framework.MM.Common.DataModel
{
    public class MBaseStockInfo
    {
        public string StockCode { get; set; }
        public string ExchangeNo { get; set; }
        public string StockName { get; set; }
        public int DecimalPlaces { get; set; }
    }
}

namespace Alnonex.Framework.BaseModels.Models
{
    public class MFundInfo
    {
        public int FundId { get; set; }
    }
}

namespace Alnonex.Framework.SelfDevelopment.Models
{
    public class MInvestUnit
    {
        public int FundId { get; set; }
        public int InvestunitId { get; set; }
    }
}

namespace Alnonex.QR.Kernel.Models
{
    /// <summary>
    /// 行情快照
    /// </summary>
    public class H5QuoteData
    {
        public double LastPrice { get; set; }
        public double BuyPrice { get; set; }
        public long BuySize { get; set; }
        public double SellPrice { get; set; }
        public long SellSize { get; set; }
    }
}

namespace Alnonex.QR.Kernel.Models.Base
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}

namespace Alnonex.QR.Kernel.Models.Service
{
    public class ErrorInfo
    {
        public int ErrorNo { get; set; }
        public string ErrorMessage { get; set; }

        public bool HasError()
        {
            return ErrorNo != 0;
        }
    }
}
