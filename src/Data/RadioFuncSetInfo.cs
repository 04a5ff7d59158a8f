/*
 * Holds the radio's function settings as observable bytes. Each setter stores its value and raises
 * PropertyChanged with the property name. Most setters range-check and replace an over-limit value
 * with 0. PowerOnDefaultPlatform and TimeZone instead fall back to their own defaults of 2 and 20.
 * SB1Select, SB2Select, BackLightLv and MainChSelect store any byte. SaveBattery's limit depends
 * on the static FormMain.Platform as read at the moment of assignment, so the stored value is not
 * rechecked if the platform changes later.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CPS_NoneDisplay.Data
{
    public class RadioFuncSetInfo : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so assignments made before any
        /// binding exists go unannounced.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// IntercomSwitch, RxPriority, Polling and GpsSwitch are 0 or 1 switches that start at 0; 2
        /// or more stores 0.
        /// </summary>
        private byte intercomSwitch = 0;
        public byte IntercomSwitch
        {
            get
            {
                return intercomSwitch;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                intercomSwitch = value;
                NotifyPropertyChanged("IntercomSwitch");
            }
        }

        /// <summary>
        /// AnaSwitch is a 0 or 1 switch that starts at 1; setting 2 stores 0, not the default.
        /// </summary>
        private byte anaSwitch = 1;
        public byte AnaSwitch
        {
            get
            {
                return anaSwitch;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                anaSwitch = value;
                NotifyPropertyChanged("AnaSwitch");
            }
        }

        private byte rxPriority = 0;
        public byte RxPriority
        {
            get
            {
                return rxPriority;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                rxPriority = value;
                NotifyPropertyChanged("RxPriority");
            }
        }

        private byte transfer = 0;
        public byte Transfer
        {
            get
            {
                return transfer;
            }
            set
            {
                // Transfer accepts 0 to 2; 3 or more stores 0.
                if (value > 2)
                {
                    value = 0;
                }
                transfer = value;
                NotifyPropertyChanged("Transfer");
            }
        }

        private byte polling = 0;
        public byte Polling
        {
            get
            {
                return polling;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                polling = value;
                NotifyPropertyChanged("Polling");
            }
        }

        private byte gpsSwitch = 0;
        public byte GpsSwitch
        {
            get
            {
                return gpsSwitch;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                gpsSwitch = value;
                NotifyPropertyChanged("GpsSwitch");
            }
        }

        /// <summary>
        /// SB1Select and SB2Select store any byte without a range check.
        /// </summary>
        private byte sB1Select = 0;
        public byte SB1Select
        {
            get
            {
                return sB1Select;
            }
            set
            {
                sB1Select = value;
                NotifyPropertyChanged("SB1Select");
            }
        }

        private byte sB2Select = 0;
        public byte SB2Select
        {
            get
            {
                return sB2Select;
            }
            set
            {
                sB2Select = value;
                NotifyPropertyChanged("SB2Select");
            }
        }

        /// <summary>
        /// Defaults to 1, which is within range for every platform checked in the setter.
        /// </summary>
        private byte saveBattery = 1;
        public byte SaveBattery
        {
            get
            {
                return saveBattery;
            }
            set
            {
                // Platforms 0 and 2 allow 0 to 2, and platform 1 allows 0 to 3. For example, 3 is
                // kept on platform 1 but stored as 0 on platform 0. For any other platform value,
                // the byte is stored unchecked.
                if (FormMain.Platform == 0 || FormMain.Platform == 2)
                {
                    if (value > 2)
                    {
                        value = 0;
                    }
                }
                else if (FormMain.Platform == 1)
                {
                    if (value > 3)
                    {
                        value = 0;
                    }
                }
                saveBattery = value;
                NotifyPropertyChanged("SaveBattery");
            }
        }


        /// <summary>
        /// BackLightLv and MainChSelect store any byte without a range check.
        /// </summary>
        private byte backLightLv = 0;
        public byte BackLightLv
        {
            get
            {
                return backLightLv;
            }
            set
            {
                backLightLv = value;
                NotifyPropertyChanged("BackLightLv");
            }
        }


        private byte mainChSelect = 0;
        public byte MainChSelect
        {
            get
            {
                return mainChSelect;
            }
            set
            {
                mainChSelect = value;
                NotifyPropertyChanged("MainChSelect");
            }
        }


        private byte simSwitch = 0;
        public byte SimSwitch
        {
            get
            {
                return simSwitch;
            }
            set
            {
                // SimSwitch accepts 0 or 1; 2 or more stores 0.
                if (value > 1)
                {
                    value = 0;
                }
                simSwitch = value;
                NotifyPropertyChanged("SimSwitch");
            }
        }

        private byte powerOnDefaultPlatform = 2;
        public byte PowerOnDefaultPlatform
        {
            get
            {
                return powerOnDefaultPlatform;
            }
            set
            {
                // Starts at 2, and an out-of-range value such as 9 also becomes 2 rather than 0.
                if (value > 6)
                {
                    value = 2;
                }
                powerOnDefaultPlatform = value;
                NotifyPropertyChanged("PowerOnDefaultPlatform");
            }
        }

        private byte nowPlatform = 0;
        public byte NowPlatform
        {
            get
            {
                return nowPlatform;
            }
            set
            {
                // NowPlatform allows 0 to 6 like PowerOnDefaultPlatform, but its fallback is 0.
                if (value > 6)
                {
                    value = 0;
                }
                nowPlatform = value;
                NotifyPropertyChanged("NowPlatform");
            }
        }

        private byte timeZone = 20;
        public byte TimeZone
        {
            get
            {
                return timeZone;
            }
            set
            {
                // A byte tops out at 255, so only 255 fails this check and is replaced by the
                // default of 20. Values 0 to 254 are stored as given.
                if (value > 254)
                {
                    value = 20;
                }
                timeZone = value;
                NotifyPropertyChanged("TimeZone");
            }
        }

        private byte pttTone = 1;
        public byte PTTTone
        {
            get
            {
                return pttTone;
            }
            set
            {
                // As with TimeZone, only 255 is rejected, but here it becomes 0 instead of the
                // default of 1.
                if (value > 254)
                {
                    value = 0;
                }
                pttTone = value;
                NotifyPropertyChanged("PTTTone");
            }
        }
    }
}
