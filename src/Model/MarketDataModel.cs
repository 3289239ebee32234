/*
 * Turns quote updates for one instrument into display strings and highlight brushes for WPF
 * binding. The constructor sets the price precision from the instrument and shows "--"
 * placeholders. SubscribeData registers HqData_HQDataUpdated with this instance's own HQDataApi,
 * and each callback rewrites all four text properties and both brushes. Every property setter
 * raises PropertyChanged without comparing to the old value, so bound views refresh even when a
 * quote repeats. UnSubscribeData passes the same handler that SubscribeData registered.
 */
using Alnonex.Framework.MM.Common.Service;
using Alnonex.Framework.MM.Common.Utility;
using Alnonex.Framework.Models.Model;
using Alnonex.QR.Kernel.Models;
using Alnonex.QR.Kernel.Models.Base;
using System.ComponentModel;
using System.Windows.Media;

namespace Alnonex.Plugins.MmTrade.Model
{
    public class MarketDataModel : INotifyPropertyChanged
    {
        public InstrumentFields instrumentField;
        private HQDataApi hqDataApi;

        /// <summary>
        /// Alpha 0 makes this brush fully transparent; being static, one brush object is shared by
        /// every instance.
        /// </summary>
        private static SolidColorBrush defaultBgColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 48, 47, 53));
        /// <summary>
        /// Highlight brush put on whichever side matches the last trade price; it is also shared by
        /// all instances.
        /// </summary>
        private static SolidColorBrush orangeBgColor = new SolidColorBrush(Color.FromRgb(0x80, 0x80, 0));

        /// <summary>
        /// The constructor overwrites this, and it is the precision given to the "N" format for
        /// both prices.
        /// </summary>
        public int DecimalPlaces = 3;

        #region 属性
        private string _bidPrice;
        private string _bidVol;

        private string _askPrice;
        private string _askVol;

        private SolidColorBrush _bidBackgroundColor;
        private SolidColorBrush _askBackgroundColor;

        public MarketDataModel(InstrumentFields inst)
        {
            hqDataApi = new HQDataApi();

            _bidBackgroundColor = defaultBgColor;
            _askBackgroundColor = defaultBgColor;
            instrumentField = inst;
            DecimalPlaces = InstrumentUtil.GetDecimalPlaces(inst.StockCode, inst.ExchangeNo);

            // Placeholders shown until the first quote arrives; they go through the setters,
            // though nothing can be listening yet during construction.
            BidPrice = "--";
            BidSize = "--";
            AskPrice = "--";
            AskSize = "--";
        }

        /// <summary>
        /// 订阅行情数据
        /// </summary>
        public void SubscribeData()
        {
            // Passing the method group builds a delegate equal to the one built in UnSubscribeData
            // (same target and method), so the unsubscribe can find this registration.
            hqDataApi.SubscribeMarketData(instrumentField.StockCode, instrumentField.ExchangeNo, HqData_HQDataUpdated);
        }

        /// <summary>
        /// 退订行情数据
        /// </summary>
        public void UnSubscribeData()
        {
            hqDataApi.UnSubscribeMarketData(instrumentField.StockCode, instrumentField.ExchangeNo, HqData_HQDataUpdated);
            string logInfo = string.Format("退订行情，股票_{0}_交易所{1}_", instrumentField.StockCode, instrumentField.ExchangeNo);
            Alnonex.Framework.MM.Common.Log.TaskLogger.Debug(-1, logInfo);
        }



        /// <summary>
        /// 行情变化回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HqData_HQDataUpdated(object sender, GenericEventArgs<H5QuoteData> e)
        {
            H5QuoteData res = e.Value;

            // "N" rounds to DecimalPlaces and adds group separators: with DecimalPlaces 3, a price
            // of 1234.5 becomes "1,234.500" under a culture that groups with commas.
            BidPrice = res.BuyPrice.ToString("N" + DecimalPlaces);
            BidSize = res.BuySize.ToString();


            AskPrice = res.SellPrice.ToString("N" + DecimalPlaces);
            AskSize = res.SellSize.ToString();

            // Bid is tested first, so when bid, ask and last are all equal only the bid is
            // highlighted; after each update exactly one side or neither is highlighted.
            if (res.BuyPrice == res.LastPrice)
            {
                BidBackgroundColor = orangeBgColor;
                AskBackgroundColor = defaultBgColor;
            }
            else if (res.SellPrice == res.LastPrice)
            {
                AskBackgroundColor = orangeBgColor;
                BidBackgroundColor = defaultBgColor;
            }
            else
            {
                BidBackgroundColor = defaultBgColor;
                AskBackgroundColor = defaultBgColor;
            }
        }
        #endregion

        #region 字段
        /// <summary>
        /// Each quote passes through all six setters below, so one update raises six
        /// PropertyChanged events.
        /// </summary>
        public string BidPrice
        {
            get { return _bidPrice; }
            set { _bidPrice = value; OnPropertyChanged("BidPrice"); }
        }

        public string BidSize
        {
            get { return _bidVol; }
            set { _bidVol = value; OnPropertyChanged("BidSize"); }
        }

        public string AskPrice
        {
            get { return _askPrice; }
            set { _askPrice = value; OnPropertyChanged("AskPrice"); }
        }

        public string AskSize
        {
            get { return _askVol; }
            set { _askVol = value; OnPropertyChanged("AskSize"); }
        }

        public SolidColorBrush BidBackgroundColor
        {
            get { return _bidBackgroundColor; }
            set { _bidBackgroundColor = value; OnPropertyChanged("BidBackgroundColor"); }
        }

        public SolidColorBrush AskBackgroundColor
        {
            get { return _askBackgroundColor; }
            set { _askBackgroundColor = value; OnPropertyChanged("AskBackgroundColor"); }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

}
