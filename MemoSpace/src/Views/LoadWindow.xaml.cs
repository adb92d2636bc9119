using MemoSpace.Core;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace MemoSpace.Views
{
	/// <summary>
	/// LoadWindow
	/// </summary>
	public partial class LoadWindow : Window
	{
		#region constructor and destructor

		/// <summary>
		/// 构造函数
		/// </summary>
		public LoadWindow()
		{
			this.InitializeComponent();
			this.SetFront();
		}

		#endregion constructor and destructor

		#region protected fun

		/// <summary>
		/// On Mouse Left ButtonDown Fun
		/// </summary>
		/// <param name="args"></param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
		{
			base.OnMouseLeftButtonDown(args);

			if (args.LeftButton == MouseButtonState.Pressed)
			{
				this.DragMove();
			}
		}

		/// <summary>
		/// On Closed Fun
		/// </summary>
		/// <param name="eArgs">EventArgs</param>
		protected override void OnClosed(EventArgs eArgs)
		{
			base.OnClosed(eArgs);
			if (App.Current.ShutdownMode == ShutdownMode.OnLastWindowClose)
			{

				// 结束心跳功能
				HeartBeatServer.Instance.Stop();

				// 停止kcp功能
				KcpServer.Instance.Stop(false);

				// 释放kcp server的资源
				KcpServer.Instance.Dispose();

				// kill process
				SystemHelper.KillPro(string.Empty, "load window:on closed");
			}
		}
		#endregion protected fun

		#region Private Function

		/// <summary>
		/// Bring LoadWindow to the foreground
		/// </summary>
		private void SetFront()
		{
			Task.Run(() =>
			{
				 System.Threading.Thread.Sleep(5000);
					Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						WindowsAPIHelper.SetForeground((new WindowInteropHelper(this)).Handle);
					}));
			});
		}
		#endregion Private Function
	}
}
