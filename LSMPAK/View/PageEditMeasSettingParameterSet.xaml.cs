/*
 * Lets the user pick the main parameter set with radio buttons and open a set for editing through
 * a chain of dialogs, all acting on CommonSettingViewModel.Instance.CurrentLSMVM. Each button's
 * Tag text from its sixth character on is parsed as a set number. If that text is not a number,
 * the FormatException is caught and the click does nothing further. With two items, the sub set is
 * derived from the main one by SubParemeterSetNoFromMainOne; with one item the sub number is null.
 * The edit path ends by reloading LSM settings, restoring the main/sub selection and sending it
 * with Send_SelectParameterSet.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditMeasSettingParameterSet.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditMeasSettingParameterSet : Page
    {
        /// <summary>
        /// Shared settings view model; its CurrentLSMVM holds every parameter set number this page
        /// reads or writes.
        /// </summary>
        CommonSettingViewModel _commonSetting;

        public PageEditMeasSettingParameterSet()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

        }

        /// <summary>
        /// パラメータセット選択ボタンでパラメータセットを選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectParameterSetButtonClick(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;

            // Acts only when the sender is checked, so an unchecked sender leaves the selection
            // alone.
            if (rb.IsChecked.Value)
            {
                string senderName = rb.Tag.ToString();

                // 対象パラメータセットの変数をLSMViewModelのインスタンス内にも持っています。
                // ドロップダウンリストで選択した際には、その変数に反映させる（管理しやすいため）
                try
                {
                    // Example: a Tag whose text from the sixth character on is "12" selects set
                    // 12, which becomes both the info set and the main set.
                    int MainParameterSetNo = int.Parse(senderName.Substring(5));
                    _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value = MainParameterSetNo;
                    _commonSetting.CurrentLSMVM.MainParameterSetNo.Value = MainParameterSetNo;
                    // With two items the sub set follows the main one, so main 12 gives sub 17;
                    // otherwise the sub number is cleared to null, which later code reads as one
                    // item.
                    if (_commonSetting.CurrentLSMVM.TwoItems.Value == true)
                    {
                        _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = SubParemeterSetNoFromMainOne(MainParameterSetNo);
                    }
                    else
                    {
                        _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = null;
                    }
                }
                catch (FormatException)
                {
                }
            }
        }

        /// <summary>
        /// Opens set pn for editing. It loads the set into EditParameterSet and shows
        /// SelectParameterSetDlg; EditParametersDlg is shown only if that dialog returns true.
        /// Afterwards, whatever the dialogs returned, it reloads LSM settings, restores the info
        /// set that was current before the click and resends the main/sub selection.
        /// </summary>
        private void EditParameterSetButtonClick(object sender, RoutedEventArgs e)
        {
            // One flag per segment, indices 0 to 6. All start false, so only segments found ON in
            // the clone are restored later.
            bool[] paramSetBackup = new bool[7];
            Button rb = (Button)sender;
            string senderName = rb.Tag.ToString();

            // Saved before the dialogs run, because the info number is restored from this copy
            // after the reload and drives the main/sub computation below.
            int InfoParameterSetNoTemp = _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value;    //押下時情報パラメータセット番号退避
            try
            {
                //押下パラメータセットを情報へ
                int pn = int.Parse(senderName.Substring(5));
                _commonSetting.CurrentLSMVM.EditParameterSetNo.Value = pn;  //編集パラメータセットNO
                // Fills the shared edit instance with the stored conditions of set pn; the dialogs
                // below work from this instance.
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.GetParametersetCondition(pn); //編集パラメータセットを選択のパラメータセットインスタンスへ格納

                //コピーダイアログ
                SelectParameterSetDlg dlgC = new SelectParameterSetDlg();
                dlgC.Owner = Window.GetWindow(this);
                bool? resultC = dlgC.ShowDialog();
                // True comes from the dialog's edit button. False comes from its close button,
                // which skips editing but still reaches the reload below.
                if (resultC == true)
                {
                    //ダイアログで編集パラメータセットへのコピーがあったら、パラメータセットをディープコピーで退避する(編集用面というステートマシン図上の概念面への格納を模擬)。
                    ComLib.ParameterSetModel paramSetViaSelect = _commonSetting.CurrentLSMVM.EditParameterSet.Value.Clone();
                    
                    // CCPM選択時、編集用面セグメントにOFFのものは信号処理点灯しないので、ONだけ保持する。
                    //  1.既存点灯チェックなしのまま編集用面を編集状態でCCPMの編集用\設定パラメータセットスクリーンへ移る際に、編集用面セグメントのチェックなしが信号処理点灯に残ってしまう不具合を解消。
                    //    既存か否かを知るために画面押下時にLSMModelへセグメント情報を退避しておいても、上記状況ではその先まで保持できないので、ここで処理する。
                    if ((int)_commonSetting.CurrentLSMVM.SpecificationMethod.Value == (int)ComLib.enumSpecificationMethod.Segment)
                    {
                        // Records only ON segments: if entries 0 and 3 are true, flags 0 and 3 are
                        // set and the rest stay false.
                        for (int i = 0; i < 7; i++)
                        {
                            if (paramSetViaSelect.SegmentsArray[i] == true)
                            {
                                paramSetBackup[i] = paramSetViaSelect.SegmentsArray[i];
                            }
                        }
                    }

                    //編集ダイアログ
                    EditParametersDlg dlgE = new EditParametersDlg();
                    dlgE.Owner = Window.GetWindow(this);
                    dlgE.Title = (string)Application.Current.FindResource("CRDKS_SelectAndEditParameterset");   // $CRDKS_SelectAndEditParameterset
                    bool? resultE = dlgE.ShowDialog();
                    // In this branch the clone's segment list is replaced by the saved ON segments
                    // before it is written back to set pn.
                    if (resultE == false)
                    {
                        // OKが押された場合

                        paramSetViaSelect.Segments.Clear();

                        // セグメントを退避したところから戻す
                        for (int i = 0; i < 7; i++)
                        {
                            if (paramSetBackup[i])
                            {
                                // Segment numbers are 1-based: flags at indices 0 and 3 add
                                // segments 1 and 4.
                                paramSetViaSelect.Segments.Add(i + 1);
                            }
                        }
                        // Writes the clone's conditions, with the rebuilt segment list, back into
                        // set pn.
                        paramSetViaSelect.WriteBackSpecifiedParametersetCondition(pn);
                    }
                    else
                    {
                        // キャンセルが押下された場合
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.ParameterSetAutoAdjust = ComLib.LSMModel.enumParameterSetAutoAdjust.NONE;
                        
                    }
                }
                // Runs on every path that got past parsing, after an edit, a cancel or a close of
                // the first dialog.
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
                //情報パラメータセット番号を戻す
                _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value = InfoParameterSetNoTemp;

                int MainParameterSetNo;
                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true)
                {

                    //二項目ならメイン番号を現在の記憶から求める
                    if (((InfoParameterSetNoTemp >= 5) && (InfoParameterSetNoTemp <= 9)) || ((InfoParameterSetNoTemp >= 15) && (InfoParameterSetNoTemp <= 19)))
                    {
                        // Info numbers 5 to 9 and 15 to 19 are the second item of a pair, so the
                        // main is five lower. For example, info 17 gives main 12, whose sub is
                        // then 17 again.
                        MainParameterSetNo = InfoParameterSetNoTemp - 5;   //メイン化
                    }
                    else
                    {
                        MainParameterSetNo = InfoParameterSetNoTemp;
                    }
                }
                else
                {
                    // With one item the info number is used as the main number unchanged.
                    MainParameterSetNo = InfoParameterSetNoTemp;
                }
                _commonSetting.CurrentLSMVM.MainParameterSetNo.Value = MainParameterSetNo;
                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true)
                {
                    _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = SubParemeterSetNoFromMainOne(MainParameterSetNo);
                }
                else
                {
                    _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = null;
                }

                // 情報パラメータセット情報の更新
                _commonSetting.CurrentLSMVM.MainMeasurementOverview.Value = _commonSetting.CurrentLSMVM.ParameterSets.Value[_commonSetting.CurrentLSMVM.MainParameterSetNo.Value].MeasurementOverview;

                // The overviews shown are copied from ParameterSets indexed by the main and sub
                // numbers. A null sub number means one item, so the sub overview is cleared.
                if (_commonSetting.CurrentLSMVM.SubParameterSetNo.Value == null)
                {
                    // 一項目の場合にはNullが入っているはず
                    _commonSetting.CurrentLSMVM.SubMeasurementOverview.Value = null;
                }
                else
                {
                    // The non-null sub number is cast to int to index ParameterSets.
                    _commonSetting.CurrentLSMVM.SubMeasurementOverview.Value = _commonSetting.CurrentLSMVM.ParameterSets.Value[(int)(_commonSetting.CurrentLSMVM.SubParameterSetNo.Value)].MeasurementOverview;
                }

                //セット情報送信
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.Send_SelectParameterSet();
            }
            catch (FormatException)
            {
            }
        }

        //編集中の面から二項目計測時の項目２の面を判定するメソッド
        private int SubParemeterSetNoFromMainOne(int MainParameterSetNo)
        {
            int SubParameterSetNo;

            // Pairs sets by the ones digit: 0 to 4 pair with the set five higher, 5 to 9 with the
            // set five lower. For example, 3 gives 8, 12 gives 17 and 18 gives 13.
            if ((MainParameterSetNo % 10) <= 4)
            {
                SubParameterSetNo = MainParameterSetNo + 5;
            }
            else
            {
                SubParameterSetNo = MainParameterSetNo - 5;
            }

            return SubParameterSetNo;
        }
    }
}
