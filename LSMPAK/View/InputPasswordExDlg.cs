namespace LSMPAK.View
{
    /// <summary>
    /// 起動時（MainWindow が無い間）のパスワード入力ダイアログ。オーナー無しで画面中央に出す。
    /// </summary>
    public class InputPasswordExDlg : InputPasswordDlg
    {
    }
}
