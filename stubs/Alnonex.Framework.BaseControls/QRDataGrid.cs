// 终端表格控件的替身：普通 DataGrid
using System.Windows.Controls;

namespace Alnonex.Framework.BaseControls
{
    public class QRDataGrid : DataGrid
    {
    }
}
