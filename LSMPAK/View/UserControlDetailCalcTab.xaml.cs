using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LSMPAK.ViewModels;

//-------------------------------------------------------------------------
// -- * Change History ---(Date:yyyy/mm/dd)/-(Version)/-(Name)
//   * [Initial] 2017/??/??/- / 新規作成
//   * [Remark ] 
//-------------------------------------------------------------------------
namespace LSMPAK.View {
	/// <summary>
	/// ユーザーコントロール詳細情報ページの演算タブ画面を制御するクラス
	/// </summary>
	public partial class UserControlDetailCalcTab : UserControl {
		/// <summary>
		/// コントロールロードイベント引数型
		/// </summary>
		public delegate void ClickEventHandler(object sender, RoutedEventArgs e);

		/// <summary>
		/// 演算設定ボタン
		/// </summary>
		public event ClickEventHandler OnQueryEditCalcSetting;

		/// <summary>
		/// 演算設定ファイル読み込みボタン
		/// </summary>
		public event ClickEventHandler OnQueryLoadCalcSetting;


		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public UserControlDetailCalcTab() {
			this.InitializeComponent();
		}


		/// <summary>
        /// 演算設定編集ボタンをクリック時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数(クリック時に発生するため、空の引数値が入る。)</param>
        private void QueryEditCalcSetting(object sender, RoutedEventArgs e) {

            // No subscriber means nothing happens on click. The host must subscribe to get the
            // request.
            if (null != OnQueryEditCalcSetting) {

                // The event is raised with this tab as sender, not the clicked button, so the host
                // sees which tab asked.
                OnQueryEditCalcSetting.Invoke(this, e);
            }
        }


		/// <summary>
        /// 演算設定削除ボタンをクリック時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数(クリック時に発生するため、空の引数値が入る。)</param>
        private void QueryDeleteCalcSetting(object sender, RoutedEventArgs e) {


		}


		/// <summary>
        /// 演算設定編集ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditSettingInfoButtonClick(object sender, RoutedEventArgs e) {
			
			// The click is only forwarded. The edit itself is done by whoever subscribed to
			// OnQueryEditCalcSetting.
			QueryEditCalcSetting(sender, e);
		}


        /// <summary>
        /// 演算設定ファイル読み込みボタンをクリックした時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数(クリック時に発生するため、空の引数値が入る。)</param>
        private void QueryLoadCalcSetting(object sender, RoutedEventArgs e) {

            // No subscriber means the load request is dropped.
            if (null != OnQueryLoadCalcSetting) {

                OnQueryLoadCalcSetting.Invoke(this, e);
            }
        }


        /// <summary>
        /// 演算設定ファイル読み込みボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadCalcSettingInfoButtonClick(object sender, RoutedEventArgs e) {
			
			// The click is only forwarded. The file is loaded by the OnQueryLoadCalcSetting
			// subscriber, which gets this tab as sender.
			QueryLoadCalcSetting(sender, e);
		}
	}
}
