// 终端 AvalonDock 停靠布局控件的替身：只显示其内容，不支持拖动停靠
using System.Windows.Controls;

namespace Alnonex.AvalonDock
{
    public class DockingManager : ContentControl
    {
    }
}
