/*
 * Checks that BestActiveOrder reports the live buy with the highest price and the live sell with
 * the lowest, summing the sizes of live orders at that price. It also checks that fills add up
 * until a finished state ends an order, and that a later update does not bring an ended order
 * back.
 */
using Alnonex.Framework.Models;
using Alnonex.Plugins.MmTrade.Service;
using Xunit;

namespace Alnonex.Plugins.MmTrade.Tests
{
    public class BestActiveOrderTests
    {
        private readonly BestActiveOrder orders = new BestActiveOrder();

        /// <summary>
        /// Each size is 100 times the entrust number, so a summed size shows which orders went into
        /// it, e.g. 200 + 300 for orders 2 and 3.
        /// </summary>
        private void Order(int entrustNo, string direction, double price, string state)
        {
            orders.OrderUpdates(new MEntrustData
            {
                StockCode = "510050",
                EntrustNo = entrustNo,
                EntrustDirection = direction,
                EntrustPrice = price,
                EntrustAmount = 100 * entrustNo,
                EntrustState = state
            });
        }

        private void Fill(int entrustNo, double amount, string state)
        {
            orders.OrderFilled(new MEntrustDeal { StockCode = "510050", EntrustNo = entrustNo, EntrustDirection = "买", DealAmount = amount, EntrustState = state });
        }

        [Fact]
        public void LiveOrdersGiveHighestBidAndLowestAskWithEqualPricesSummed()
        {
            // Order 3 is partly filled and still counts, so the best bid is 2.510 with 200 + 300 =
            // 500. The best ask is order 5 at 2.520, below order 4's 2.530, with its own 500.
            Order(1, "买", 2.500, "已报");
            Order(2, "买", 2.510, "已报");
            Order(3, "买", 2.510, "部成");
            Order(4, "卖", 2.530, "已报");
            Order(5, "卖", 2.520, "已报");

            TaskOrder bid = orders.GetBestBidOrder();
            Assert.Equal(2.510, bid.EntrustPrice);
            Assert.Equal(500, bid.EntrustSize);
            TaskOrder ask = orders.GetBestAskOrder();
            Assert.Equal(2.520, ask.EntrustPrice);
            Assert.Equal(500, ask.EntrustSize);
        }

        [Fact]
        public void FillsAddUpUntilTheOrderIsFilledAndASeenOrderIsNotAddedAgain()
        {
            Order(1, "买", 2.500, "已报");
            Order(2, "买", 2.510, "已报");

            Fill(2, 50, "部成");
            Fill(2, 100, "部成");
            Assert.Equal(150, orders.GetBestBidOrder().FilledSize);

            // Filling order 2 in full ends it, so the best bid falls back to order 1 at 2.500.
            Fill(2, 50, "全成");
            Assert.Equal(2.500, orders.GetBestBidOrder().EntrustPrice);

            Order(2, "买", 2.510, "已报");
            Assert.Equal(2.500, orders.GetBestBidOrder().EntrustPrice);
        }

        [Fact]
        public void FinishedStatesEndAnOrder()
        {
            string[] finishedStates = { "全成", "部撤", "已撤", "废单" };
            for (int i = 0; i < finishedStates.Length; i++)
            {
                // Each round uses a new entrust number, so the null after the finishing update
                // also shows that the orders ended in earlier rounds stayed gone.
                Order(i + 1, "卖", 2.520, "已报");
                Assert.NotNull(orders.GetBestAskOrder());
                Order(i + 1, "卖", 2.520, finishedStates[i]);
                Assert.Null(orders.GetBestAskOrder());
            }

            Order(9, "卖", 2.520, "已撤");
            Assert.Null(orders.GetBestAskOrder());
        }
    }
}
