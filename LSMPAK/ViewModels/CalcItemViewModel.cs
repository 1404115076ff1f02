/*
 * Holds one calculation item's state for data binding through INotifyPropertyChanged. Each plain
 * setter stores its value and then raises PropertyChanged with the property's name, with no check
 * for an unchanged value, so every assignment refreshes bound views. The error flag is a
 * ReactiveProperty, which notifies on its own and is not created here, so it stays null until
 * assigned from outside.
 */
using System.ComponentModel;
using Reactive.Bindings;

namespace LSMPAK.ViewModels
{
    class CalcItemViewModel : INotifyPropertyChanged
    {
        uint _TwoItmesStatus;
        uint _ParameterSetNo;
        bool _NetIFisInstallled;
        /// <summary>
        /// Label and serial number start as empty strings, not null.
        /// </summary>
        string _LSMLabel = "";
        string _ControllerSerialNo = "";
        /// <summary>
        /// The measurement overview defaults to OuterDiameter until a value is assigned.
        /// </summary>
        ComLib.ParameterSetModel.enumMeasurementOverview _MeasurementOverview = ComLib.ParameterSetModel.enumMeasurementOverview.OuterDiameter;

        public CalcItemViewModel()
        {
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed in must match the property's name exactly, or bound views will not
        /// refresh.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public string LSMLabel
        {
            get { return _LSMLabel; }
            set
            {
                _LSMLabel = value;
                NotifyPropertyChanged("LSMLabel");
            }
        }

        public string ControllerSerialNo
        {
            get { return _ControllerSerialNo; }
            set
            {
                _ControllerSerialNo = value;
                NotifyPropertyChanged("ControllerSerialNo");
            }
        }

        public uint TwoItmesStatus
        {
            get { return _TwoItmesStatus; }
            set
            {
                _TwoItmesStatus = value;
                NotifyPropertyChanged("TwoItmesStatus");
            }
        }

        public uint ParameterSetNo
        {
            get { return _ParameterSetNo; }
            set
            {
                _ParameterSetNo = value;
                NotifyPropertyChanged("ParameterSetNo");
            }
        }

        public ComLib.ParameterSetModel.enumMeasurementOverview MeasurementOverview
        {
            get { return _MeasurementOverview; }
            set
            {
                _MeasurementOverview = value;
                NotifyPropertyChanged("MeasurementOverview");
            }
        }

        public bool NetIFisInstallled
        {
            get { return _NetIFisInstallled; }
            set
            {
                _NetIFisInstallled = value;
                NotifyPropertyChanged("NetIFisInstallled");
            }
        }

        public ReactiveProperty<bool> LSMisError { get; set; }

    }
}
