/*
 * Holds the editable VFO channel as an observable form of the channel fields, raising
 * PropertyChanged with the property name from every setter. Strings, including the receive and
 * transmit frequencies and tone codes, are stored without checks, as are the double-tone bytes.
 * The option bytes replace any value above their maximum with 0. Its defaults differ from
 * ChannelInfo: frequencies start at 400.000000 rather than empty, the offset starts at 0.000000,
 * and PowerMode and BandWide start at 1.
 */
using System;
using System.ComponentModel;

namespace CPS_NoneDisplay.Data
{
    public class VFOChannelInfo : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so setting properties before any
        /// binding exists is silent.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The channel name starts empty and accepts any string.
        /// </summary>
        private String chName = "";
        public String ChName
        {
            get
            {
                return chName;
            }
            set
            {
                chName = value;
                NotifyPropertyChanged("ChName");
            }
        }

        /// <summary>
        /// The default frequency text has six decimal places. The setter does no parsing or format
        /// check, so whatever string is assigned, including null, is stored and announced.
        /// </summary>
        private String rxFreq = "400.000000";
        public String RxFreq
        {
            get
            {
                return rxFreq;
            }
            set
            {
                rxFreq = value;
                NotifyPropertyChanged("RxFreq");
            }
        }


        private String txFreq = "400.000000";
        public String TxFreq
        {
            get
            {
                return txFreq;
            }
            set
            {
                txFreq = value;
                NotifyPropertyChanged("TxFreq");
            }
        }

        /// <summary>
        /// The offset defaults to 0.000000 and, like the frequencies, accepts any string.
        /// </summary>
        private String freqErrFrequency = "0.000000";
        public String FreqErrFrequency
        {
            get
            {
                return freqErrFrequency;
            }
            set
            {
                freqErrFrequency = value;
                NotifyPropertyChanged("FreqErrFrequency");
            }
        }

        /// <summary>
        /// Tone settings start as the Chinese word for off, the same default as ChannelInfo.
        /// </summary>
        private String rxCtsDcs = "关闭";
        public String RxCtsDcs
        {
            get
            {
                return rxCtsDcs;
            }
            set
            {
                rxCtsDcs = value;
                NotifyPropertyChanged("RxCtsDcs");
            }
        }

        private String txCtsDcs = "关闭";
        public String TxCtsDcs
        {
            get
            {
                return txCtsDcs;
            }
            set
            {
                txCtsDcs = value;
                NotifyPropertyChanged("TxCtsDcs");
            }
        }

        /// <summary>
        /// Double-tone start and end take any byte from 0 to 255.
        /// </summary>
        private Byte txDoubleToneStart = 0;
        public Byte TxDoubleToneStart
        {
            get
            {
                return txDoubleToneStart;
            }
            set
            {
                txDoubleToneStart = value;
                NotifyPropertyChanged("TxDoubleToneStart");
            }
        }

        private Byte txDoubleToneEnd = 0;
        public Byte TxDoubleToneEnd
        {
            get
            {
                return txDoubleToneEnd;
            }
            set
            {
                txDoubleToneEnd = value;
                NotifyPropertyChanged("TxDoubleToneEnd");
            }
        }

        /// <summary>
        /// Starts at 1, but an invalid value such as 2 stores 0, so the reset does not return to
        /// the default.
        /// </summary>
        private Byte powerMode = 1;
        public Byte PowerMode
        {
            get
            {
                return powerMode;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }

                powerMode = value;
                NotifyPropertyChanged("PowerMode");
            }
        }

        private Byte directionOfFreqErr = 0;
        public Byte DirectionOfFreqErr
        {
            get
            {
                return directionOfFreqErr;
            }
            set
            {
                // DirectionOfFreqErr accepts 0 to 2; 3 or more stores 0.
                if (value > 2)
                {
                    value = 0;
                }
                directionOfFreqErr = value;
                NotifyPropertyChanged("DirectionOfFreqErr");
            }
        }

        /// <summary>
        /// FrequencyStep starts at 1 and accepts 0 to 6; 7 or more stores 0.
        /// </summary>
        private Byte frequencyStep = 1;
        public Byte FrequencyStep
        {
            get
            {
                return frequencyStep;
            }
            set
            {
                if (value > 6)
                {
                    value = 0;
                }
                frequencyStep = value;
                NotifyPropertyChanged("FrequencyStep");
            }
        }

        /// <summary>
        /// Squelch starts at 5 and accepts 0 to 9; 10 or more stores 0.
        /// </summary>
        private Byte sq = 5;
        public Byte Sq
        {
            get
            {
                return sq;
            }
            set
            {
                if (value > 9)
                {
                    value = 0;
                }
                sq = value;
                NotifyPropertyChanged("Sq");
            }
        }

        /// <summary>
        /// BandWide starts at 1, like PowerMode; setting 2 stores 0.
        /// </summary>
        private Byte bandWide = 1;
        public Byte BandWide
        {
            get
            {
                return bandWide;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                bandWide = value;
                NotifyPropertyChanged("BandWide");
            }
        }

    }
}
