/*
 * Holds one channel's settings as plain properties. Frequencies and tone codes are kept as
 * strings, and option selections as bytes. Unlike the other data classes, it does not implement
 * INotifyPropertyChanged, so assigning a property raises no change notification. Byte setters that
 * range-check replace any value above their maximum with 0. The string setters and the double-tone
 * bytes store whatever they receive, including null for the strings.
 */
using System;

namespace CPS_NoneDisplay.Data
{
    public class ChannelInfo
    {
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
            }
        }

        private String rxFreq = "";
        public String RxFreq
        {
            get
            {
                return rxFreq;
            }
            set
            {
                rxFreq = value;
            }
        }


        private String txFreq = "";
        public String TxFreq
        {
            get
            {
                return txFreq;
            }
            set
            {
                txFreq = value;
            }
        }
        /// <summary>
        /// Both tone fields start as the Chinese word for off, not as an empty string.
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
            }
        }

        /// <summary>
        /// The double-tone start and end bytes accept any value from 0 to 255 without a check.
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
            }
        }

        private Byte powerMode = 0;
        public Byte PowerMode
        {
            get
            {
                return powerMode;
            }
            set
            {
                // PowerMode accepts 0 or 1; anything larger stores 0.
                if (value > 1)
                {
                    value = 0;
                }

                powerMode = value;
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
            }
        }

        /// <summary>
        /// Defaults to 1, but an out-of-range value such as 7 resets to 0, not back to this
        /// default.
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
            }
        }

        /// <summary>
        /// The offset frequency is a free-form string that starts empty; no format is enforced
        /// here.
        /// </summary>
        private String freqErrFrequency = "";
        public String FreqErrFrequency
        {
            get
            {
                return freqErrFrequency;
            }
            set
            {
                freqErrFrequency = value;
            }
        }

        /// <summary>
        /// Squelch defaults to 5 and accepts 0 to 9; 10 or more stores 0.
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
            }
        }

        private Byte bandWide = 0;
        public Byte BandWide
        {
            get
            {
                return bandWide;
            }
            set
            {
                // BandWide takes 0 or 1. ChannelInfo starts it at 0, whereas VFOChannelInfo starts
                // it at 1.
                if (value > 1)
                {
                    value = 0;
                }
                bandWide = value;
            }
        }

    }
}
