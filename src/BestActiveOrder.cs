/*
 * Tracks live buy and sell orders from order updates and fill reports, and reports the best price
 * level on each side. OrderUpdates and OrderFilled use the buy direction literal to pick the bid
 * or the ask dictionaries, which are keyed by entrust number. handleOrder creates an order the
 * first time its number is seen, and handleDeal adds fill amounts to orders that are still active.
 * Once an order's state becomes finished it leaves its active dictionary, but the history
 * dictionary keeps its number, so later updates cannot recreate it. GetBestBidOrder and
 * GetBestAskOrder scan the active orders and return a copy that sums every order at the best
 * price.
 */
using Alnonex.Framework.Models;
using System;
using System.Collections.Generic;

namespace Alnonex.Plugins.MmTrade.Service
{
    public class BestActiveOrder
    {
        /// <summary>
        /// Every entrust number ever seen on the bid side; key and value are both the number, so
        /// only key presence matters.
        /// </summary>
        private Dictionary<int, int> hisBidOrderDict;
        private Dictionary<int, int> hisAskOrderDict;
        /// <summary>
        /// Bid orders not yet finished, keyed by entrust number; these are the only orders that
        /// fills and the best-order queries act on.
        /// </summary>
        private Dictionary<int, TaskOrder> activeBidOrder;
        private Dictionary<int, TaskOrder> activeAskOrder;

        /// <summary>
        /// Prices within this tolerance count as one level, so float noise such as 10.0 against
        /// 10.00000001 does not split a level.
        /// </summary>
        private double Epsilon;

        /// <summary>
        /// Any direction other than the buy literal, including null, goes to the ask side.
        /// </summary>
        public void OrderUpdates(MEntrustData entrust)
        {
            if (entrust.EntrustDirection == "买")
            {
                handleOrder(hisBidOrderDict, activeBidOrder, entrust);
            }
            else
            {
                handleOrder(hisAskOrderDict, activeAskOrder, entrust);
            }
        }

        /// <summary>
        /// Returns null when no bid is active.
        /// </summary>
        public TaskOrder GetBestBidOrder()
        {
            TaskOrder retOrder = null;
            foreach (var activeOrder in activeBidOrder.Values)
            {
                if (retOrder == null)
                {
                    // A copy is taken so that summing sizes below never alters the tracked order.
                    retOrder = activeOrder.ShallowClone();
                }
                else if (Math.Abs(retOrder.EntrustPrice - activeOrder.EntrustPrice) <= Epsilon)
                {
                    // Same price as the current best, so sizes add up: two bids at 10.0 for 100
                    // and 200 give 300, with filled sizes summed too, while number and state stay
                    // those of the first order seen.
                    retOrder.EntrustSize += activeOrder.EntrustSize;
                    retOrder.FilledSize += activeOrder.FilledSize;
                }
                else if (retOrder.EntrustPrice < activeOrder.EntrustPrice)
                {
                    // A strictly higher bid starts a new level and drops whatever was summed for
                    // the lower one.
                    retOrder = activeOrder.ShallowClone();
                }
            }
            return retOrder;
        }

        /// <summary>
        /// Mirror of GetBestBidOrder except that a strictly lower price wins, e.g. asks at 10.1 and
        /// 10.0 yield the 10.0 level.
        /// </summary>
        public TaskOrder GetBestAskOrder()
        {
            TaskOrder retOrder = null;
            foreach (var activeOrder in activeAskOrder.Values)
            {
                if (retOrder == null)
                {
                    retOrder = activeOrder.ShallowClone();
                }
                else if (Math.Abs(retOrder.EntrustPrice - activeOrder.EntrustPrice) <= Epsilon)
                {
                    retOrder.EntrustSize += activeOrder.EntrustSize;
                    retOrder.FilledSize += activeOrder.FilledSize;
                }
                else if (retOrder.EntrustPrice > activeOrder.EntrustPrice)
                {
                    retOrder = activeOrder.ShallowClone();
                }
            }
            return retOrder;
        }

        /// <summary>
        /// For a known active order only the state is refreshed, not price, size or fill; an
        /// unknown number not in history is added, and a number in history but no longer active is
        /// ignored.
        /// </summary>
        private void handleOrder(Dictionary<int, int> hisOrderDict, Dictionary<int, TaskOrder> activeOrderDict, MEntrustData entrust)
        {
            if (activeOrderDict.ContainsKey(entrust.EntrustNo))
            {
                TaskOrder activeOrder = activeOrderDict[entrust.EntrustNo];
                activeOrder.EntrustState = entrust.EntrustState;
                if (IsOrderFinished(activeOrder.EntrustState))
                {
                    activeOrderDict.Remove(entrust.EntrustNo);
                }
            }
            else if (!hisOrderDict.ContainsKey(entrust.EntrustNo))
            {
                TaskOrder newOrder = new TaskOrder();
                newOrder.StockCode = entrust.StockCode;
                newOrder.EntrustNo = entrust.EntrustNo;
                newOrder.EntrustState = entrust.EntrustState;
                newOrder.EntrustPrice = entrust.EntrustPrice;
                newOrder.EntrustSize = entrust.EntrustAmount;
                newOrder.FilledSize = 0;
                // The number is recorded before the finished check, so an order that first arrives
                // already finished is never tracked but is still remembered.
                hisOrderDict.Add(newOrder.EntrustNo, newOrder.EntrustNo);
                if (!IsOrderFinished(newOrder.EntrustState))
                {
                    activeOrderDict.Add(newOrder.EntrustNo, newOrder);
                }
            }
        }

        public void OrderFilled(MEntrustDeal deal)
        {
            if (deal.EntrustDirection == "买")
            {
                handleDeal(activeBidOrder, deal);
            }
            else
            {
                handleDeal(activeAskOrder, deal);
            }
        }

        /// <summary>
        /// Fills for orders not in the active dictionary, including ones never reported by an
        /// update, are dropped; the deal's state replaces the order's state.
        /// </summary>
        private void handleDeal(Dictionary<int, TaskOrder> activeOrderDict, MEntrustDeal deal)
        {
            if (activeOrderDict.ContainsKey(deal.EntrustNo))
            {
                TaskOrder activeOrder = activeOrderDict[deal.EntrustNo];
                activeOrder.FilledSize += deal.DealAmount;
                activeOrder.EntrustState = deal.EntrustState;
                if (IsOrderFinished(activeOrder.EntrustState))
                {
                    activeOrderDict.Remove(activeOrder.EntrustNo);
                }
            }
        }

        /// <summary>
        /// Only these four exact state strings count as finished; any other value, including null,
        /// keeps an order active.
        /// </summary>
        private bool IsOrderFinished(string entrustState)
        {
            if (entrustState == "部撤" ||
                entrustState == "全成" ||
                entrustState == "已撤" ||
                entrustState == "废单")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// All four dictionaries start empty, so both best-order queries return null until an
        /// unfinished order arrives.
        /// </summary>
        public BestActiveOrder()
        {
            hisBidOrderDict = new Dictionary<int, int>();
            hisAskOrderDict = new Dictionary<int, int>();
            activeBidOrder = new Dictionary<int, TaskOrder>();
            activeAskOrder = new Dictionary<int, TaskOrder>();
            Epsilon = 0.0000001;
        }
    }

    /// <summary>
    /// 委托
    /// </summary>
    public class TaskOrder
    {
        public string StockCode;
        public int EntrustNo;
        public string EntrustState;
        public double EntrustPrice;
        public double EntrustSize;
        public double FilledSize;

        /// <summary>
        /// 浅拷贝
        /// </summary>
        public TaskOrder ShallowClone()
        {
            // MemberwiseClone copies every field, and all fields are numbers or strings, so the
            // copy shares no mutable state with the original.
            return (TaskOrder)this.MemberwiseClone();
        }
    }
}
