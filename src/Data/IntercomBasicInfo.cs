/*
 * Holds audio and call settings as byte fields with change notification. Most setters keep a value
 * in range by replacing anything above the limit with 0, not with the limit, and then store it and
 * raise PropertyChanged. EarphoneVolume and SpkVolume accept any byte. The initial field values
 * are assigned directly and raise no event.
 */
using System.ComponentModel;

namespace CPS_NoneDisplay.Data
{
    public class IntercomBasicInfo : INotifyPropertyChanged
    {
        private byte toneQuality = 0;//音质 0:好音质 1:省电
        private byte volumnAuto = 0;//自动增益控制 0:关闭 1:打开
        private byte singleCallTimeOut = 1;//单次呼叫超时 0:关闭 2-10:S秒
        private byte txVolume = 0;//话筒增益 0:低 1:适中  2:高
        private byte rxVolume = 1;//扬声器增益 0:禁用 1:中 2:高
        private byte networkSet = 1;//网络模式
        private byte switchPlatform = 0;//转接导出数据
        private byte earphoneVolume = 0;
        private byte spkVolume = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only when a handler is attached, and on every set, including when the value is
        /// unchanged or was replaced by 0.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            }
        }

        /// <summary>
        /// 话音自动增益 
        /// </summary>
        public byte VolumnAuto
        {
            get
            {
                return volumnAuto;
            }
            set
            {
                // Accepts 0 or 1; e.g. 2 is stored as 0, not as 1.
                if(value>1)
                    value = 0;
                volumnAuto = value;
                NotifyPropertyChanged("VolumnAuto");
            }
        }
        /// <summary>
        /// 音质
        /// </summary>
        public byte ToneQuality
        {
            get
            {
                return toneQuality;
            }
            set
            {
                // Accepts 0 or 1; any larger value is stored as 0.
                if(value>1)
                    value = 0;
                toneQuality = value;
                NotifyPropertyChanged("ToneQuality");
            }
        }
        /// <summary>
        /// 单次呼叫超时
        /// </summary>
        public byte SingleCallTimeOut
        {
            get
            {
                return singleCallTimeOut;
            }
            set
            {
                // Accepts 0 to 10, including the initial value 1; 11 or more is stored as 0.
                if(value>10)
                    value = 0;
                singleCallTimeOut = value;
                NotifyPropertyChanged("SingleCallTimeOut");
            }
        }
        /// <summary>
        /// 发射音量
        /// </summary>
        public byte TxVolume
        {
            get
            {
                return txVolume;
            }
            set
            {
                // Accepts 0 to 6; 7 or more is stored as 0.
                if(value>6)
                    value = 0;
                txVolume = value;
                NotifyPropertyChanged("TxVolume");
            }
        }
        /// <summary>
        /// 接收音量
        /// </summary>
        public byte RxVolume
        {
            get
            {
                return rxVolume;
            }
            set
            {
                // Accepts 0 to 2; e.g. 3 is stored as 0, the lowest setting rather than the
                // highest.
                if(value>2)
                    value = 0;
                rxVolume = value;
                NotifyPropertyChanged("RxVolume");
            }
        }
        /// <summary>
        /// 网络模式
        /// </summary>
        public byte NetworkSet
        {
            get
            {
                return networkSet;
            }
            set
            {
                // Accepts 0 or 1; any larger value is stored as 0.
                if(value>1)
                    value = 0;
                networkSet = value;
                NotifyPropertyChanged("NetworkSet");
            }
        }
        /// <summary>
        /// 转接导出数据
        /// </summary>
        public byte SwitchPlatform
        {
            get
            {
                return switchPlatform;
            }
            set
            {
                // Same 0 or 1 range as NetworkSet, with larger values stored as 0.
                if(value>1)
                    value = 0;
                switchPlatform = value;
                NotifyPropertyChanged("SwitchPlatform");
            }
        }

        /// <summary>
        /// 耳机音量增益
        /// </summary>
        public byte EarphoneVolume
        {
            get
            {
                return earphoneVolume;
            }
            set
            {
                // No range check: every byte value is stored and notified as given.
                earphoneVolume = value;
                NotifyPropertyChanged("EarphoneVolume");
            }
        }

        /// <summary>
        /// 喇叭音量增益
        /// </summary>
        public byte SpkVolume
        {
            get
            {
                return spkVolume;
            }
            set
            {
                // Like EarphoneVolume, any byte is stored unchanged.
                spkVolume = value;
                NotifyPropertyChanged("SpkVolume");
            }
        }
    
    }
}
