/*
 * Holds the display state of one quoting task's row in a task monitor: instrument identity, task
 * name and state, and the best live bid and ask orders with their fill sizes, price spread and
 * spread percentage. Order and fill pushes enter through OrderUpdates and OrderFilled. Those
 * methods feed an internal best-order tracker and then copy the best orders into string properties
 * that raise PropertyChanged for bound views. Running-state messages arriving through the MVVM
 * Light messenger update QuoteState when their task id matches, and market data subscription is
 * driven by callers through Subscribe and UnSubscribe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alnonex.Framework.MM.Common.DataModel;
using Alnonex.Framework.Models.Model;
using GalaSoft.MvvmLight.Messaging;
using Alnonex.Framework.Models;
using Alnonex.Plugins.MmTrade.Service;
using Alnonex.Framework.SelfDevelopment.BaseFunction;

namespace Alnonex.Plugins.MmTrade.Model
{
    public class TaskMonitorModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 产品字段信息
        /// </summary>
        public InstrumentFields InstrumentField;

        /// <summary>
        /// 使用的任务数据
        /// </summary>
        private TaskDataModel _taskModel;

        /// <summary>
        /// Receives every order and fill push first; the best bid and ask shown in this row are
        /// read back from it afterwards.
        /// </summary>
        private BestActiveOrder bestOrderManager = new BestActiveOrder();

        /// <summary>
        /// 产品代码
        /// </summary>
        public string Instrument { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string InstrumentName { get; set; }

        /// <summary>
        /// 报价任务Id
        /// </summary>
        public int TaskId
        {
            // Read through from the task data passed to the constructor; the setter body is empty,
            // so assigning TaskId changes nothing.
            get { return _taskModel.TaskId; }
            private set { }
        }

        /// <summary>
        /// 报价任务名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        private string _quoteState = "运行中";
        /// <summary>
        /// Starts as the running label and changes only when a running-state message for this task
        /// arrives.
        /// </summary>
        public string QuoteState
        {
            get { return _quoteState; }
            set
            {
                _quoteState = value;
                OnPropertyChanged("QuoteState");
            }
        }
        /// <summary>
        /// 行情数据
        /// </summary>
        private MarketDataModel _marketData;
        public MarketDataModel MarketData
        {
            get { return _marketData; }
            set { _marketData = value; }
        }

        /// <summary>
        /// 买方档位大小
        /// </summary>
        private string _bestBidSize;
        public string BestBidSize
        {
            get { return _bestBidSize; }
            set
            {
                _bestBidSize = value;
                OnPropertyChanged("BestBidSize");
            }
        }
        /// <summary>
        /// 买方档位价格
        /// </summary>
        private string _bestBid = "--";
        /// <summary>
        /// Shows "--" while no live bid order exists, and is reset to that whenever the bid side is
        /// cleared.
        /// </summary>
        public string BestBid
        {
            get { return _bestBid; }
            set
            {
                _bestBid = value;
                OnPropertyChanged("BestBid");
            }
        }
        /// <summary>
        /// 卖方档位价格
        /// </summary>
        private string _bestAsk = "--";
        public string BestAsk
        {
            get { return _bestAsk; }
            set
            {
                _bestAsk = value;
                OnPropertyChanged("BestAsk");
            }
        }
        /// <summary>
        /// 卖方档位大小
        /// </summary>
        private string _bestAskSize;
        public string BestAskSize
        {
            get { return _bestAskSize; }
            set
            {
                _bestAskSize = value;
                OnPropertyChanged("BestAskSize");
            }
        }
        /// <summary>
        /// 档位价差
        /// </summary>
        private string _spread;
        public string Spread
        {
            get { return _spread; }
            set
            {
                _spread = value;
                OnPropertyChanged("Spread");
            }
        }

        /// <summary>
        /// 报价价差
        /// </summary>
        private string _spreadRatio;
        /// <summary>
        /// Spread as a percentage of the bid price with a trailing % sign, or empty when either
        /// side is missing.
        /// </summary>
        public string SpreadRatio
        {
            get { return _spreadRatio; }
            set
            {
                _spreadRatio = value;
                OnPropertyChanged("SpreadRatio");
            }
        }

        /// <summary>
        /// Captures the task and instrument, resolves the display name, builds the market data
        /// model and registers for task running-state messages; subscribing to market data is left
        /// to Subscribe.
        /// </summary>
        public TaskMonitorModel(InstrumentFields inst, TaskDataModel task)
        {
            _taskModel = task;
            InstrumentField = inst;
            Instrument = InstrumentField.StockCode;
            TaskName = task.TaskName;
            StrategyName = task.StrategyName;

            // Looks up basic stock info by code and exchange; when the list is empty,
            // InstrumentName stays null.
            List<MBaseStockInfo> queryStockInfo = BaseInfo.QueryStockInfo(inst.StockCode, inst.ExchangeNo);
            if (queryStockInfo.Count > 0)
            {
                InstrumentName = queryStockInfo[0].StockName;
            }
            MarketData = new MarketDataModel(inst);
            // 任务运行状态变化信息
            Messenger.Default.Register<TaskRunningMessage>(this, TaskRunningStateUpdate);
        }

        private void TaskRunningStateUpdate(TaskRunningMessage msg)
        {
            // Registration is per instance on the default messenger, so each model sees messages
            // for all tasks and filters by id.
            if (_taskModel.TaskId == msg.TaskId)
            {
                // Pause and Start both show the running label, Stop shows the stopped label, and
                // any other state leaves QuoteState unchanged.
                if (msg.TaskState == RunningState.Pause || msg.TaskState == RunningState.Start)
                {
                    QuoteState = "运行中";
                }
                else if (msg.TaskState == RunningState.Stop)
                {
                    QuoteState = "已停止";
                }
            }
        }

        public void Subscribe()
        {
            MarketData.SubscribeData();
        }

        public void UnSubscribe()
        {
            MarketData.UnSubscribeData();
        }

        /// <summary>
        /// 确定订单是否执行完毕
        /// 已成，部撤，已撤，废单
        /// </summary>
        /// <param name="entrustState"></param>
        /// <returns></returns>
        private bool IsOrderFinished(string entrustState)
        {
            // State codes are compared as exact strings; any other code, including null or a
            // padded value, returns false.
            if (entrustState == "8" || entrustState == "9" || entrustState == "7" || entrustState == "6")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 订单推送事件
        /// 本订单需要将最优价格的订单找出来
        /// </summary>
        /// <param name="entrust"></param>
        public void OrderUpdates(MEntrustData entrust)
        {
            // The tracker is updated before either best order is read, so the display reflects
            // this push.
            bestOrderManager.OrderUpdates(entrust);
            TaskOrder bestBid = bestOrderManager.GetBestBidOrder();
            TaskOrder bestAsk = bestOrderManager.GetBestAskOrder();
            // Only the exact buy direction text selects the bid side; every other direction,
            // including null, updates the ask side.
            if (entrust.EntrustDirection == "买")
            {
                if (bestBid != null)
                {
                    BestBidSize = string.Format("{0}/{1}", bestBid.FilledSize, bestBid.EntrustSize);
                    // Price uses the instrument's decimal places, e.g. 10.5 with DecimalPlaces 2
                    // gives "10.50"; size shows filled over entrusted, e.g. "300/500".
                    BestBid = bestBid.EntrustPrice.ToString("F" + MarketData.DecimalPlaces);
                }
                else
                {
                    // Reached only when no best bid exists, so the bid columns and both spread
                    // columns are cleared.
                    if (bestBid == null || IsOrderFinished(bestBid.EntrustState))
                    {
                        BestBidSize = "";
                        BestBid = "--";
                        Spread = "";
                        SpreadRatio = "";
                    }
                }
            }
            else
            {
                if (bestAsk != null)
                {
                    BestAskSize = string.Format("{0}/{1}", bestAsk.FilledSize, bestAsk.EntrustSize);
                    BestAsk = bestAsk.EntrustPrice.ToString("F" + MarketData.DecimalPlaces);
                }
                else
                {
                    if (bestAsk == null || IsOrderFinished(bestAsk.EntrustState))
                    {
                        BestAskSize = "";
                        BestAsk = "--";
                        Spread = "";
                        SpreadRatio = "";
                    }
                }
            }
            // Recomputed after either side changes and overrides the spread values set above; a
            // zero bid price is excluded to avoid dividing by zero. Example: bid 10.00 and ask
            // 10.05 give diff 0.05, Spread "0.05", and SpreadRatio 0.05*100/10.00 = 0.5, shown as
            // "0.5%".
            if (bestBid != null && bestAsk != null && bestBid.EntrustPrice > 0)
            {
                double diff = bestAsk.EntrustPrice - bestBid.EntrustPrice;
                Spread = Math.Round(diff, 4).ToString();
                SpreadRatio = Math.Round(diff * 100 / bestBid.EntrustPrice, 2) + "%";
            }
            else
            {
                Spread = "";
                SpreadRatio = "";
            }
        }

        /// <summary>
        /// 成交推送事件
        /// </summary>
        /// <param name="deal"></param>
        public void OrderFilled(MEntrustDeal deal)
        {
            // Only the side named by the deal is read back; its price is left as set by
            // OrderUpdates, and the spread is not recomputed here, only cleared when that side has
            // no live order.
            bestOrderManager.OrderFilled(deal);
            TaskOrder bestBid = null;
            TaskOrder bestAsk = null;
            if (deal.EntrustDirection == "买")
            {
                bestBid = bestOrderManager.GetBestBidOrder();
                // A best order already in a finished state counts as absent, so the bid columns
                // and the spread are cleared.
                if (bestBid == null || IsOrderFinished(bestBid.EntrustState))
                {
                    BestBidSize = "";
                    BestBid = "--";
                    Spread = "";
                    SpreadRatio = "";
                }
                else
                {
                    BestBidSize = string.Format("{0}/{1}", bestBid.FilledSize, bestBid.EntrustSize);
                }
            }
            else
            {
                bestAsk = bestOrderManager.GetBestAskOrder();
                if (bestAsk == null || IsOrderFinished(bestAsk.EntrustState))
                {
                    BestAskSize = "";
                    BestAsk = "--";
                    Spread = "";
                    SpreadRatio = "";
                }
                else
                {
                    BestAskSize = string.Format("{0}/{1}", bestAsk.FilledSize, bestAsk.EntrustSize);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called by each display property setter; the null check skips raising the event when no
        /// handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
