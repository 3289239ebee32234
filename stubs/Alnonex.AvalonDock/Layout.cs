// 终端 AvalonDock 布局元素的替身：面板平铺各窗格，窗格以页签显示其中的可停靠项
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Alnonex.AvalonDock.Layout
{
    public class LayoutRoot : ContentControl
    {
    }

    public class LayoutPanel : UniformGrid
    {
        public LayoutPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        public Orientation Orientation
        {
            get { return Rows == 1 ? Orientation.Horizontal : Orientation.Vertical; }
            set
            {
                Rows = value == Orientation.Horizontal ? 1 : 0;
                Columns = value == Orientation.Horizontal ? 0 : 1;
            }
        }
    }

    public class LayoutAnchorablePane : TabControl
    {
    }

    public class LayoutAnchorable : TabItem
    {
        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public bool CanClose { get; set; }
    }
}
