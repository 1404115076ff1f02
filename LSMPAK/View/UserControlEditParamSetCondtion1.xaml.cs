/*
 * Code-behind for the first condition tab of the measurement settings editor. It loads its XAML
 * and binds the whole control to the shared settings view model singleton, so display and editing
 * here go through XAML bindings alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

//-------------------------------------------------------------------------
// -- * Change History ---(Date:yyyy/mm/dd)/-(Version)/-(Name)
//   * [Initial] 2017/06/10/0.0.0.1/-
//   * [Remark ] 
//-------------------------------------------------------------------------
namespace LSMPAK.View {
	/// <summary>
	/// 計測設定画面ユーザーコントロール_条件タブ_1を制御するクラス
	/// </summary>
	public partial class UserControlEditParamSetCondtion1 : UserControl {
		private CommonSettingViewModel _commonSetting;


        /// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public UserControlEditParamSetCondtion1() {
			this.InitializeComponent();
			this._commonSetting = CommonSettingViewModel.Instance;
			this.DataContext = this._commonSetting;
		}
	}
}
