// 终端界面工具的替身：提示框用 WPF MessageBox，可视树查找用 VisualTreeHelper
using System;
using System.Windows;
using System.Windows.Media;

namespace Alnonex.Framework.SelfDevelopment
{
    public static class MessageLightDialog
    {
        public static MessageBoxResult ShowTip(string text, string title, MessageBoxButton button)
        {
            return MessageBox.Show(text, title, button);
        }

        public static MessageBoxResult ShowConfirm(string text, string title)
        {
            return MessageBox.Show(text, title, MessageBoxButton.OKCancel);
        }
    }
}

namespace Alnonex.QR.Kernel.Utility
{
    public static class VisualTreeUtil
    {
        /// <summary>
        /// 深度优先查找第一个满足条件的子元素
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T match = child as T;
                if (match == null || !predicate(match))
                {
                    match = GetVisualChild(child, predicate);
                }
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }
    }
}
