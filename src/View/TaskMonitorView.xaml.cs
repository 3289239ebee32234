/*
 * Hosts a TaskMonitorViewModel as the DataContext and feeds it order events. StartMonitor
 * subscribes each monitored task and attaches entrust and deal handlers to the subscription of
 * every investment unit in every fund. Each list those events deliver is passed item by item to
 * OrderUpdate or OrderFilled. StopMonitor undoes the same subscriptions, and task changes go
 * straight to the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Alnonex.Framework.BaseModels.Models;
using Alnonex.Framework.CustomComponent;
using Alnonex.Framework.Models;
using Alnonex.Framework.Models.Model;
using Alnonex.Framework.SelfDevelopment.BaseFunction;
using Alnonex.Framework.SelfDevelopment.Models;
using Alnonex.Plugins.MmTrade.Model;
using Alnonex.Plugins.MmTrade.ViewModel;
using Alnonex.QR.Kernel.Models.Base;
using Alnonex.QR.Kernel.Utility;

namespace Alnonex.Plugins.MmTrade.View
{
    /// <summary>
    /// TaskMonitorView.xaml 的交互逻辑
    /// </summary>
    public partial class TaskMonitorView : UserControl
    {
        TaskMonitorViewModel _monitorVm;

        public TaskMonitorView()
        {
            InitializeComponent();

            _monitorVm = new TaskMonitorViewModel();
            DataContext = _monitorVm;
        }

        public void StartMonitor()
        {
            foreach (var item in _monitorVm.TaskMonitorList)
            {
                item.Subscribe();
            }

            //向所有的组合的行情订阅进行托管
            foreach (MFundInfo fund in BaseInfo.QueryFundInfo())
            {
                foreach (MInvestUnit unit in BaseInfo.QueryUnitInfo(fund.FundId))
                {
                    SubscribeInstance instance = SubscribeManager.GetSubscribe(unit.InvestunitId);
                    // Event += adds a handler on each call, so StartMonitor must be paired with
                    // StopMonitor. Calling it twice would deliver every event twice.
                    instance.EntrustValueUpdated += Sub_EntrustValueUpdated;
                    instance.EntrustDealValueUpdated += Sub_EntrustDealValueUpdated;
                }
            }
        }

        public void AddTask(TaskDataModel task)
        {
            _monitorVm.AddTask(task);
        }

        public void StopMonitor()
        {
            if (null == _monitorVm)
            {
                return;
            }

            foreach (var item in _monitorVm.TaskMonitorList)
            {
                item.UnSubscribe();
            }            

            // Funds and units are queried again here. Removing a handler that was never attached
            // has no effect.
            foreach (var fund in BaseInfo.QueryFundInfo())
            {
                foreach (var unit in BaseInfo.QueryUnitInfo(fund.FundId))
                {
                    SubscribeInstance instance = SubscribeManager.GetSubscribe(unit.InvestunitId);
                    instance.EntrustValueUpdated -= Sub_EntrustValueUpdated;
                    instance.EntrustDealValueUpdated -= Sub_EntrustDealValueUpdated;
                }
            }
        }

        public void UpdateTask(TaskDataModel task)
        {
            _monitorVm.UpdateTask(task);
        }

        private void Sub_EntrustDealValueUpdated(object sender, GenericEventArgs<Object> e)
        {
            // Each deal in the list is forwarded separately, in list order.
            foreach (var entrustDealModel in e.Value as List<MEntrustDeal>)
            {
                _monitorVm.OrderFilled(entrustDealModel);
            }
        }

        private void Sub_EntrustValueUpdated(object sender, GenericEventArgs<Object> e)
        {
            // Each entrust update is forwarded to the view model one at a time.
            foreach (var entrustModel in e.Value as List<MEntrustData>)
            {
                _monitorVm.OrderUpdate(entrustModel);
            }
        }

    }
}
