/*
 * Turns the device tab's button clicks into events of its own, and starts or stops two real-time
 * chart updates on the shared view model as the inner tab selection changes. Each click handler
 * calls a Query method, which raises the public event with this control as sender. The reset
 * handler first changes state on CurrentLSMVM and only then raises its event. Two flags record
 * which charts this control started. Selecting inner tab index 2 starts each chart once; choosing
 * another tab or unloading stops only the charts started here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.Model;
using LSMPAK.ViewModels;

//-------------------------------------------------------------------------
// -- * Change History ---(Date:yyyy/mm/dd)/-(Version)/-(Name)
//   * [Initial] 2017/10/12/- / 新規作成
//   * [Remark ] 
//-------------------------------------------------------------------------
namespace LSMPAK.View {
	/// <summary>
	/// ユーザーコントロール詳細情報ページのデバイスタブ画面を制御するクラス
	/// </summary>
	public partial class UserControlDetailDeviceTab : UserControl {
		/// <summary>
		/// コントロールロードイベント引数型
		/// </summary>
		public delegate void ClickEventHandler(object sender, RoutedEventArgs e);

		/// <summary>
		/// Singleton captured in the constructor. Every handler reaches chart and parameter state
		/// through its CurrentLSMVM as that property stands when the event fires.
		/// </summary>
		private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// Each flag is true only between this control's Start call and its Stop call for that
        /// chart. Reselecting tab 2 therefore cannot start a chart twice, and leaving cannot stop a
        /// chart this control never started.
        /// </summary>
        private bool m_bUpDownChartExecuting = false;
        private bool m_bParallelChartExecuting = false;


		/// <summary>
		/// 計測設定編集ボタン
		/// </summary>
		public event ClickEventHandler OnQueryEditDeviceSetting;

		/// <summary>
		/// 装置設定リセットボタン
		/// </summary>
		public event ClickEventHandler OnQueryInitializeSetting;

		/// <summary>
		/// 計測設定ファイルの読み込み
		/// </summary>
		public event ClickEventHandler OnQueryLoadMeasurementSetting;


		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public UserControlDetailDeviceTab() {
			this.InitializeComponent();
			this._commonSetting = CommonSettingViewModel.Instance;
		}


        /// <summary>
        /// 装置設定編集ボタンをクリック時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数(クリック時に発生するため、空の引数値が入る。)</param>
        private void QueryEditDeviceSetting(object sender, RoutedEventArgs e) {

            // With no subscriber the click does nothing. The event passes this control, not the
            // clicked button, as sender.
            if (null != OnQueryEditDeviceSetting) {

                OnQueryEditDeviceSetting.Invoke(this, e);
            }
        }


        /// <summary>
        /// 装置設定編集ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditSettingInfoButtonClick(object sender, RoutedEventArgs e) {
			
			this.QueryEditDeviceSetting(sender, e);
		}
		
		
		/// <summary>
        /// 装置設定リセットボタンをクリック時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数(クリック時に発生するため、空の引数値が入る。)</param>
        private void QueryInitializeSetting(object sender, RoutedEventArgs e) {

            if (null != OnQueryInitializeSetting) {

                OnQueryInitializeSetting.Invoke(this, e);
            }
        }


		/// <summary>
        /// 装置設定リセットボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitializeSettingButtonClick(object sender, RoutedEventArgs e) {
			
			// The reboot request and the cleared file name are set before the event is raised, so
			// subscribers already see the reset state.
			this._commonSetting.CurrentLSMVM.QueryReboot.Value = true;
			this._commonSetting.CurrentLSMVM.MeasurementSettingFileName.Value = "";
			this.QueryInitializeSetting(sender, e);
		}


		/// <summary>
        /// 計測設定ファイル読み込みボタンをクリックした時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数(クリック時に発生するため、空の引数値が入る。)</param>
        private void QueryLoadMeasurementSetting(object sender, RoutedEventArgs e) {

            if (null != OnQueryLoadMeasurementSetting) {

                OnQueryLoadMeasurementSetting.Invoke(this, e);
            }
        }


		/// <summary>
        /// 計測設定ファイル読み込みボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadMeasurementSettingButtonClick(object sender, RoutedEventArgs e) {
			
			this.QueryLoadMeasurementSetting(sender, e);
		}

		private void tabDetailDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedIndex is -1 when no inner tab is selected. The method then returns without
			// starting or stopping anything.
			if (null == this._commonSetting || this.tabDetailDevice.SelectedIndex <= -1) return;

            // Only the inner tab at index 2, the third one, starts the charts.
            if (this.tabDetailDevice.SelectedIndex == 2) {

                if (m_bUpDownChartExecuting == false) {

                    m_bUpDownChartExecuting = true;

                    this._commonSetting.CurrentLSMVM.UpDownChart_RealtimeUpdate_Start();
                }

                if (m_bParallelChartExecuting == false) {

                    m_bParallelChartExecuting = true;

                    this._commonSetting.CurrentLSMVM.ParallelChart_RealtimeUpdate_Start();
                }

            } else {

                // Any other selection reuses the unload routine to stop the charts.
                // SelectionChangedEventArgs derives from RoutedEventArgs, so it can be passed
                // straight on.
                UserControl_Unloaded(sender, e);
            }
		}

		/// <summary>
		/// Leaving the page (Home, or Settings → OK replacing this tab) stops the charts this tab
		/// started, as moving to another tab does.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
            // Stop is called only for a chart that is running. Clearing the flag afterwards lets a
            // later return to tab 2 start the chart again.
            if (m_bUpDownChartExecuting == true) {

                this._commonSetting.CurrentLSMVM.UpDownChart_RealtimeUpdate_Stop();

                m_bUpDownChartExecuting = false;
            }

            if (m_bParallelChartExecuting == true) {

                this._commonSetting.CurrentLSMVM.ParallelChart_RealtimeUpdate_Stop();

                m_bParallelChartExecuting = false;
            }
		}
	}
}
