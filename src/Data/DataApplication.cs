/*
 * Creates and holds one instance of each settings object plus a fixed array of channel records, so
 * all radio data is reached through one object. The constructor assigns every field, so none is
 * null afterwards.
 */
using System;

namespace CPS_NoneDisplay.Data
{
    public class DataApplication
    {
        private const int ChCount = 16;     //通道个数

        public DataInfo dataInfo = null;
        public IntercomBasicInfo intercomBasicInfo = null;//对讲机基本信息
        public AnaBasicInfo anaBasicInfo = null;
        public VFOChannelInfo vfoChannelInfo;
        public RadioBasicSetInfo radioBasicSetInfo;
         public RadioFuncSetInfo radioFuncSetInfo;
        public ChannelInfo[] channelInfo = null;

        public String softWareVersion = "V1.00";
        public String model = "CV-M8";

        public DataApplication()
        {
            dataInfo = new DataInfo();
            intercomBasicInfo = new IntercomBasicInfo();
            anaBasicInfo = new AnaBasicInfo();
            vfoChannelInfo = new VFOChannelInfo();
            radioBasicSetInfo = new RadioBasicSetInfo();
             radioFuncSetInfo = new RadioFuncSetInfo();
            channelInfo = new ChannelInfo[ChCount];

            // Each of the ChCount slots gets its own ChannelInfo, so elements can be read without
            // null checks.
            for (int i = 0; i < ChCount; i++)
            {
                channelInfo[i] = new ChannelInfo();
            }
        }
    }
}
