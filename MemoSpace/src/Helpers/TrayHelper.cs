/*
 * The notification-area icon: a WinForms NotifyIcon whose right click opens the tray menu of the
 * application resources (TrayMenu, or the paused/syncing menu the transfer list hands over) and
 * whose double click brings the main window up. The icon shows the sync state.
 */
using MemoSpace.Events;
using Recreation.CommonLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace MemoSpace.Helpers
{
    /// <summary>
    /// A single shared instance is exposed through Current. The WinForms icon behind it is created
    /// on first use and released by Dispose.
    /// </summary>
    public class TrayHelper : IDisposable
    {
        /// <summary>
        /// 托盘图标状态
        /// </summary>
        public enum IconState
        {
            Default = 0,
            Sync,
            Pause,
        }

        public static TrayHelper Current { get; } = new TrayHelper();

        private NotifyIcon notifyIcon;

        private ContextMenu contextMenu;

        /// <summary>
        /// Every public member goes through this getter, so the first call creates the icon, wires
        /// its mouse handlers and looks up TrayMenu. After Dispose clears the field, the next call
        /// builds a fresh icon and looks TrayMenu up again, replacing any menu passed to
        /// ChangedTrayContextMenu.
        /// </summary>
        private NotifyIcon NotifyIcon
        {
            get
            {
                if (notifyIcon == null)
                {
                    notifyIcon = new NotifyIcon { Text = "MemoSpace", Icon = LoadIcon(IconState.Default) };
                    notifyIcon.MouseUp += OnMouseUp;
                    // The null check covers only a missing EventAggregator; otherwise a double
                    // click publishes NavigatedShowWindowEvent.
                    notifyIcon.MouseDoubleClick += (sender, args) => MainContext.Current.EventAggregator?.GetEvent<NavigatedShowWindowEvent>().Publish();
                    // TryFindResource gives null when the resource is missing, and OnMouseUp then
                    // opens no menu.
                    contextMenu = System.Windows.Application.Current.TryFindResource("TrayMenu") as ContextMenu;
                }

                return notifyIcon;
            }
        }

        public void Show()
        {
            NotifyIcon.Visible = true;
        }

        public void Hide()
        {
            NotifyIcon.Visible = false;
        }

        /// <summary>
        /// 气泡提示
        /// </summary>
        public void ShowBalloon(string title, string text, int timeout)
        {
            NotifyIcon.ShowBalloonTip(timeout, title, text, ToolTipIcon.None);
        }

        public void ChangeTrayIcon(IconState state)
        {
            NotifyIcon.Icon = LoadIcon(state);
        }

        /// <summary>
        /// 更换右键菜单
        /// </summary>
        public void ChangedTrayContextMenu(ContextMenu menu)
        {
            // A null menu is ignored, and the current one is kept.
            if (menu != null)
            {
                contextMenu = menu;
            }
        }

        public void Dispose()
        {
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs args)
        {
            if (args.Button == MouseButtons.Right && contextMenu != null)
            {
                // MousePoint opens the WPF menu at the cursor position.
                contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                contextMenu.IsOpen = true;
            }
        }

        private static System.Drawing.Icon LoadIcon(IconState state)
        {
            // Sync and Pause each pick their own file; Default and any other value fall back to
            // ic_logo_24x24.ico.
            string name = state == IconState.Sync ? "ic_logo_sync_24x24.ico" : state == IconState.Pause ? "ic_logo_pause_24x24.ico" : "ic_logo_24x24.ico";
            try
            {
                return new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("Resources/" + name, UriKind.Relative)).Stream);
            }
            catch (Exception ex)
            {
                // If the resource stream can't be read or isn't an icon, the error is logged and
                // the generic system application icon is used instead.
                SystemLogHelper.WriteErrorInfo("load tray icon exception:", ex);
                return System.Drawing.SystemIcons.Application;
            }
        }
    }
}
