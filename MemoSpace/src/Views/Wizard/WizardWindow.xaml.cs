/*
 * A wizard window that closes itself when a CloseWizardEvent is published through the shared event
 * aggregator. It subscribes its own Close method on construction and removes that same handler
 * once the window has closed.
 */
using MemoSpace.Events;
using System;
using System.Windows;

namespace MemoSpace.Views.Wizard
{
    /// <summary>
    /// WizardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WizardWindow : Window
    {
        public WizardWindow()
        {
            InitializeComponent();
            MainContext.Current.EventAggregator.GetEvent<CloseWizardEvent>().Subscribe(Close);
        }

        /// <summary>
        /// 关闭后不再响应关闭向导事件
        /// </summary>
        protected override void OnClosed(EventArgs args)
        {
            MainContext.Current.EventAggregator.GetEvent<CloseWizardEvent>().Unsubscribe(Close);
            base.OnClosed(args);
        }
    }
}
