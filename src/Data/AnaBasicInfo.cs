/*
 * Holds a set of analog radio basic settings as bytes that a data-bound view can observe. Each
 * setter except StartUpChNum range-checks its byte first. Any value above the allowed maximum is
 * replaced with 0 rather than capped. The setter then stores the value and raises PropertyChanged
 * with the property's name through NotifyPropertyChanged. The event is raised on every assignment,
 * even when the stored value does not change.
 */
using System;
using System.ComponentModel;

namespace CPS_NoneDisplay.Data
{
    public class AnaBasicInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. The string must match
        /// the property name exactly for listeners that match by name to pick up the change.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private byte scan = 0;
        public byte Scan
        {
            get
            {
                return scan;
            }
            set
            {
                // Scan accepts only 0 or 1; setting 5 stores 0, not 1.
                if (value > 1)
                {
                    value = 0;
                }

                scan = value;
                this.NotifyPropertyChanged("Scan");
            }
        }

        private byte channelMode = 0;
        public byte ChannelMode
        {
            get
            {
                return channelMode;
            }
            set
            {
                // ChannelMode accepts 0 to 2; 3 or more stores 0.
                if (value > 2)
                {
                    value = 0;
                }

                channelMode = value;
                this.NotifyPropertyChanged("ChannelMode");
            }
        }

        private byte singleToneFrequency = 0;
        public byte SingleToneFrequency
        {
            get
            {
                return singleToneFrequency;
            }
            set
            {
                // SingleToneFrequency accepts 0 to 3; 4 or more stores 0.
                if (value > 3)
                {
                    value = 0;
                }

                singleToneFrequency = value;
                this.NotifyPropertyChanged("SingleToneFrequency");
            }
        }

        /// <summary>
        /// This field backs DoubleToneTime further down, while DoubleToneGroup reads and writes
        /// doubleToneGroup, declared after it. Declaration order has no effect on behaviour.
        /// </summary>
        private byte doubleToneTime = 0;
        public byte DoubleToneGroup
        {
            get
            {
                return doubleToneGroup;
            }
            set
            {
                // DoubleToneGroup and DoubleToneTime both accept 0 to 3.
                if (value > 3)
                {
                    value = 0;
                }

                this.doubleToneGroup = value;
                this.NotifyPropertyChanged("DoubleToneGroup");
            }
        }

        private byte doubleToneGroup = 0;
        public byte DoubleToneTime
        {
            get
            {
                return doubleToneTime;
            }
            set
            {
                if (value > 3)
                {
                    value = 0;
                }

                this.doubleToneTime = value;
                NotifyPropertyChanged("DoubleToneTime");
            }
        }

        private byte txTimeOut = 0;
        public byte TxTimeOut
        {
            get
            {
                return txTimeOut;
            }
            set
            {
                // TxTimeOut accepts 0 to 20; 21 resets to 0.
                if (value > 20)
                {
                    value = 0;
                }
                txTimeOut = value;
                NotifyPropertyChanged("TxTimeOut");
            }
        }

        private byte startUpChNum = 0;

        public byte StartUpChNum
        {
            get
            {
                return startUpChNum;
            }
            set
            {
                // No range check here, so any byte from 0 to 255 is stored and announced.
                startUpChNum = value;
                NotifyPropertyChanged("StartUpChNum");
            }
        }
        
    }
}
