// 终端交易推送与行情服务的替身：这里没有服务器，不推送任何委托、成交或行情
using System;
using System.Collections.Generic;
using Alnonex.QR.Kernel.Models;
using Alnonex.QR.Kernel.Models.Base;

namespace Alnonex.Framework.CustomComponent
{
    /// <summary>
    /// 一个投资单元的委托、成交推送
    /// </summary>
    public class SubscribeInstance
    {
        public event EventHandler<GenericEventArgs<object>> EntrustValueUpdated;
        public event EventHandler<GenericEventArgs<object>> EntrustDealValueUpdated;
    }

    public static class SubscribeManager
    {
        private static readonly Dictionary<int, SubscribeInstance> instances = new Dictionary<int, SubscribeInstance>();

        public static SubscribeInstance GetSubscribe(int investunitId)
        {
            lock (instances)
            {
                SubscribeInstance instance;
                if (!instances.TryGetValue(investunitId, out instance))
                {
                    instance = new SubscribeInstance();
                    instances.Add(investunitId, instance);
                }
                return instance;
            }
        }
    }
}

namespace Alnonex.Framework.MM.Common.Service
{
    public class HQDataApi
    {
        public void SubscribeMarketData(string stockCode, string exchangeNo, EventHandler<GenericEventArgs<H5QuoteData>> handler)
        {
        }

        public void UnSubscribeMarketData(string stockCode, string exchangeNo, EventHandler<GenericEventArgs<H5QuoteData>> handler)
        {
        }
    }
}
