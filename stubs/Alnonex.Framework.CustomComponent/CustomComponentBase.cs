// 终端插件面板基类的替身：承载插件内容的 UserControl
using System.Windows.Controls;
using Alnonex.AvalonDock.Layout;

namespace Alnonex.Framework.CustomComponent.BaseFunction
{
    public class CustomComponentBase : UserControl
    {
        public LayoutAnchorable Layout { get; set; }

        public string ModuleId { get; set; }

        public bool IsHorizontalScrollBarVisibility { get; set; }
    }
}
