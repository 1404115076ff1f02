/*
 * Two counters with change notification. SetProperty raises PropertyChanged only when the new
 * count differs from the stored one, so bound text updates only on real changes.
 */
using Prism.Mvvm;

namespace LSMPAK.ViewModels
{
    /// <summary>
    /// 前回構成から追加・削除された LSM の台数（CheckDeviceIdentificationDlg の表示用）
    /// </summary>
    public class DeviceIdentificationVM : BindableBase
    {
        private int _LSMAddedCount;
        public int LSMAddedCount
        {
            get { return _LSMAddedCount; }
            set { SetProperty(ref _LSMAddedCount, value); }
        }

        private int _LSMDeletedCount;
        public int LSMDeletedCount
        {
            get { return _LSMDeletedCount; }
            set { SetProperty(ref _LSMDeletedCount, value); }
        }
    }
}
