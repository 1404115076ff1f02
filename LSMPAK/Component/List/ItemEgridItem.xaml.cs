/*
 * WPF grid cell that shows one measurement item through a new CalcItemViewModel. The
 * MeasurementLSMItem constructor assigns the label, overview, network-interface flag and serial
 * number once.
 */
using LSMPAK.ViewModels;
using Reactive.Bindings.Extensions;
using System.Windows.Controls;
using static LSMPAK.Model.classCalculationModel;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemEgridItem.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemEgridItem : UserControl
    {
        public ItemEgridItem()
        {
            InitializeComponent();
        }
        public ItemEgridItem(string Name, bool NetIFEnabled)
        {
            InitializeComponent();
        }
        public ItemEgridItem(MeasurementLSMItem LSMItem)
        {
            InitializeComponent();
            CalcItemViewModel ct = new CalcItemViewModel();
            ct.LSMLabel = LSMItem.LSMLabel;
            ct.MeasurementOverview = LSMItem.MeasurementOverview;
            ct.NetIFisInstallled = LSMItem.NetIFisInstallled;
            ct.ControllerSerialNo = LSMItem.ControllerSerialNo;
            // Only LSMisError is wrapped with ToReactivePropertyAsSynchronized, so it alone stays
            // synchronised with the item after construction.
            ct.LSMisError = LSMItem.ToReactivePropertyAsSynchronized(x => x.LSMisError);
            this.DataContext = ct;
        }
    }
}
