// 终端多选下拉框的替身：下拉项为勾选框，勾选的项保存在 CheckedItems 列表中，每次勾选变化后引发 Checked
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace HSUCF.WPF.Controls
{
    public class HsComboBox : ComboBox
    {
        public static readonly DependencyProperty CheckedItemsProperty =
            DependencyProperty.Register("CheckedItems", typeof(IList), typeof(HsComboBox));

        public event EventHandler<HsCheckedEventArgs> Checked;

        public HsComboBox()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Item_Click));
        }

        public IList CheckedItems
        {
            get { return (IList)GetValue(CheckedItemsProperty); }
            set { SetValue(CheckedItemsProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CheckBox();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckBox;
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = e.OriginalSource as CheckBox;
            if (checkBox == null || CheckedItems == null)
            {
                return;
            }

            object item = ItemContainerGenerator.ItemFromContainer(checkBox);
            if (checkBox.IsChecked == true)
            {
                CheckedItems.Add(item);
            }
            else
            {
                CheckedItems.Remove(item);
            }

            if (Checked != null)
            {
                Checked(this, new HsCheckedEventArgs());
            }
        }
    }

    public class HsCheckedEventArgs : EventArgs
    {
    }
}
