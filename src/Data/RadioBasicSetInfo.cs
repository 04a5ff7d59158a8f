/*
 * Holds the radio's general device settings as observable bytes. Each setter checks its value
 * against a maximum and replaces anything larger with 0. It then stores the value and raises
 * PropertyChanged through NotifyPropertyChanged with the property's name, even if the value is
 * unchanged. Several defaults are 1 or 2, so a reset caused by an out-of-range value does not
 * restore the default.
 */
using System;
using System.ComponentModel;

namespace CPS_NoneDisplay.Data
{
    public class RadioBasicSetInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires PropertyChanged only if something has subscribed. The string must equal the
        /// property name for listeners that match by name.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starts at 2; accepted range is 0 to 6, so 7 stores 0.
        /// </summary>
        private byte backLightTime = 2;
        public byte BackLightTime
        {
            get
            {
                return backLightTime;
            }
            set
            {
                if (value > 6)
                {
                    value = 0;
                }
                backLightTime = value;
                NotifyPropertyChanged("BackLightTime");
            }
        }

        private byte keyTone = 1;
        public byte KeyTone
        {
            get
            {
                return keyTone;
            }
            set
            {
                // KeyTone is a 0 or 1 switch defaulting to 1; setting 2 stores 0, not 1.
                if (value > 1)
                {
                    value = 0;
                }
                keyTone = value;
                NotifyPropertyChanged("KeyTone");
            }
        }

        private byte autoKeyLock = 0;
        public byte AutoKeyLock
        {
            get
            {
                return autoKeyLock;
            }
            set
            {
                // AutoKeyLock accepts 0 to 6, the same range as BackLightTime, but starts at 0.
                if (value > 6)
                {
                    value = 0;
                }
                autoKeyLock = value;
                NotifyPropertyChanged("AutoKeyLock");
            }
        }

        private byte resetData = 0;
        public byte ResetData
        {
            get
            {
                return resetData;
            }
            set
            {
                // ResetData accepts 0 to 2; 3 or more stores 0.
                if (value > 2)
                {
                    value = 0;
                }
                resetData = value;
                NotifyPropertyChanged("ResetData");
            }
        }

        /// <summary>
        /// BackgroundTheme, StartUpVoice, MenuVoice and LanguageMenu below are all 0 or 1 switches
        /// that default to 1.
        /// </summary>
        private byte backgroundTheme = 1;
        public byte BackgroundTheme
        {
            get
            {
                return backgroundTheme;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                backgroundTheme = value;
                NotifyPropertyChanged("BackgroundTheme");
            }
        }

        private byte startUpVoice = 1;
        public byte StartUpVoice
        {
            get
            {
                return startUpVoice;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                startUpVoice = value;
                NotifyPropertyChanged("StartUpVoice");
            }
        }

        private byte menuVoice = 1;
        public byte MenuVoice
        {
            get
            {
                return menuVoice;
            }
            set
            {
                if (value > 1)
                {
                    value = 0;
                }
                menuVoice = value;
                NotifyPropertyChanged("MenuVoice");
            }
        }

        private byte languageMenu = 1;
        public byte LanguageMenu
        {
            get
            {
                return languageMenu;
            }
            set
            {
                // Any value above 1 stores 0, which is the non-default choice, not the default of
                // 1.
                if (value > 1)
                {
                    value = 0;
                }
                languageMenu = value;
                NotifyPropertyChanged("LanguageMenu");
            }
        }
        
    }
}
