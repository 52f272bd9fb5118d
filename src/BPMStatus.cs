/*
 * Holds the device connection state that the interface binds to, raising PropertyChanged on every
 * set. CurrentBPAGeneration depends on HidConnected: its setter keeps the given generation only
 * while HidConnected is true and stores the zero value otherwise, so HidConnected has to be set
 * first. The other properties store their values exactly as given.
 */
using BPAComm;
using MicrolifeHid.Decode;
using System.ComponentModel;

namespace BPA
{
    public class BPMStatus : INotifyPropertyChanged
    {
        private bool hidConnected;
        private BPAComm.BPAHid.BPAGeneration currentBPAGeneration;
        private bool canComm;
        private BPAComm.BPAHid.BPAGeneration is4gOr3gConnected;
        private ArrhythmiaEnum arrVer3g;




        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string PropName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropName));
        }

        public bool HidConnected
        {
            get { return hidConnected; }
            set
            {
                hidConnected = value;
                OnPropertyChanged("HidConnected");
            }
        }
        public BPAHid.BPAGeneration CurrentBPAGeneration
        {
            get { return currentBPAGeneration; }
            set
            {
                // With HidConnected false, assigning any generation stores (BPAGeneration)0, and
                // changing HidConnected later does not recompute it.
                currentBPAGeneration = (BPAHid.BPAGeneration)(hidConnected ? value : 0);
                OnPropertyChanged("CurrentBPAGeneration");
            }
        }
        public bool CanComm
        {
            get { return canComm; }
            set
            {
                canComm = value;
                OnPropertyChanged("CanComm");
            }
        }
        public BPAHid.BPAGeneration Is4gOr3gConnected
        {
            get { return is4gOr3gConnected; }
            set
            {
                is4gOr3gConnected = value;
                OnPropertyChanged("Is4gOr3gConnected");
            }
        }
        public ArrhythmiaEnum ArrVer3g
        {
            get { return arrVer3g; }
            set
            {
                arrVer3g = value;
                OnPropertyChanged("ArrVer3g");
            }
        }



    }
}
