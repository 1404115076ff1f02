namespace LSMPAK
{
    /// <summary>
    /// 製品情報。設定ファイルの SystemName / Version とバージョン表示に使う。
    /// </summary>
    public static class ProductInfo
    {
        public static string Product { get { return "LSMPAK"; } }

        /// <summary>
        /// VersionInfo.cs のバージョン文字列
        /// </summary>
        public static string VersionString { get { return VersionInfo.Version; } }
    }
}
