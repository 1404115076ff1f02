namespace LSMPAK.View
{
    /// <summary>
    /// ボタンの無いお知らせダイアログ（Show で表示し、処理が終わったら Close する）
    /// </summary>
    public class MessageDlgNormal : MessageDlgNoneIcon
    {
        public MessageDlgNormal(string text1, string text2)
            : base(text1, text2, "", "", false)
        {
        }
    }
}
