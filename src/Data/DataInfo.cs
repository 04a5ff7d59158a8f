/*
 * Holds four integer counters with change notification. Each setter stores the value and raises
 * PropertyChanged with the property's name, so subscribers learn which value changed.
 */
using System.ComponentModel;

namespace CPS_NoneDisplay.Data
{
    public class DataInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The fields start at 0. Only assignments through the properties below notify; writing a
        /// field directly skips the event.
        /// </summary>
        private int identifyNum = 0;
        private int blockNum = 0;
        private int firstAddrOccSpace=0;
        private int identifyNumVer = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when a handler is attached. Setters call this on every
        /// assignment, even when the new value equals the old one.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            }
        }

        /// <summary>
        /// 标识位
        /// </summary>
        public int IdentifyNum
        {
            get
            {
                return identifyNum;
            }
            set
            {
                identifyNum = value;
                NotifyPropertyChanged("IdentifyNum");
            }
        }

        /// <summary>
        /// 写入的总块数
        /// </summary>
        public int BlockNum
        {
            get
            {
                return blockNum;
            }
            set
            {
                blockNum = value;
                NotifyPropertyChanged("BlockNum");
            }
        }

        /// <summary>
        /// 第一次保存占用的空间
        /// </summary>
        public int FirstAddrOccSpace
        {
            get
            {
                return firstAddrOccSpace;
            }
            set
            {
                firstAddrOccSpace = value;
                NotifyPropertyChanged("FirstAddrOccSpace");
            }
        }
       /// <summary>
       /// 存储指示区数据
       /// </summary>
        public int IdentifyNumVer
        {
            get
            {
                return identifyNumVer;
            }
            set
            {
                identifyNumVer = value;
                NotifyPropertyChanged("IdentifyNumVer");
            }
        }
    }
}
