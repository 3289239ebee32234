// 终端宿主的示例：在一个窗口中创建做市经纪人面板
using System;
using System.Windows;
using Alnonex.AvalonDock.Layout;

namespace Alnonex.Plugins.MmTrade.Example
{
    public static class Program
    {
        /// <summary>
        /// WPF needs its UI thread to be a single-threaded apartment, so creating the Window on a
        /// thread without this attribute would throw.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Window window = new Window
            {
                Title = "Alnonex 做市经纪人",
                Width = 1024,
                Height = 768,
                Content = new MmTradePanel(new LayoutAnchorable(), "MmTrade")
            };
            // Run shows the window and then blocks, pumping the dispatcher loop until the window
            // closes.
            new Application().Run(window);
        }
    }
}
