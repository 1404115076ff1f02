namespace LSMPAK.ViewModels
{
    /// <summary>
    /// 製品名とバージョン（VersionView と SplashView の表示用）
    /// </summary>
    public class VersionViewModel
    {
        public string Product { get { return ProductInfo.Product; } }
        public string VersionString { get { return ProductInfo.VersionString; } }
    }
}
