/*
 * Builds a DataApplication whose settings all differ from a fresh one, then compares two
 * applications property by property. Varied and AssertSameParts both walk the parts in the order
 * Parts gives, so the two sides line up by position. Test parallelization is disabled for the
 * whole assembly, so tests run one at a time.
 */
using System.Linq;
using System.Reflection;
using CPS_NoneDisplay.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// Configurations that differ from a new DataApplication in every value, and their comparison.
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// Returns the five fixed sections followed by every channel entry, always in this order.
        /// </summary>
        public static object[] Parts(DataApplication data)
        {
            return new object[] { data.intercomBasicInfo, data.anaBasicInfo, data.radioBasicSetInfo,
                data.radioFuncSetInfo, data.vfoChannelInfo }.Concat(data.channelInfo).ToArray();
        }

        /// <summary>
        /// Every byte turns from 1 to 0 or from anything else to 1, which each range allows.
        /// </summary>
        public static DataApplication Varied()
        {
            DataApplication data = new DataApplication();
            foreach (object part in Parts(data))
            {
                // Only public properties of type byte are changed here; all other properties keep
                // their defaults.
                foreach (PropertyInfo property in part.GetType().GetProperties())
                {
                    // The flip always changes the value: 0 becomes 1, 1 becomes 0, and 7 becomes
                    // 1.
                    if (property.PropertyType == typeof(byte))
                        property.SetValue(part, (byte)((byte)property.GetValue(part) == 1 ? 0 : 1));
                }
            }
            // Text fields are set by hand only for the VFO channel and the first channel; the
            // other channels keep their default text.
            data.vfoChannelInfo.ChName = "VFO";
            data.vfoChannelInfo.RxFreq = "400.125000";
            data.vfoChannelInfo.TxFreq = "410.250000";
            data.vfoChannelInfo.FreqErrFrequency = "5.000000";
            data.vfoChannelInfo.RxCtsDcs = "67.0";
            data.vfoChannelInfo.TxCtsDcs = "D754I";
            // The name mixes non-ASCII and ASCII characters.
            data.channelInfo[0].ChName = "信道Ch1";
            data.channelInfo[0].RxFreq = "438.500000";
            data.channelInfo[0].TxFreq = "439.500000";
            data.channelInfo[0].FreqErrFrequency = "5.000000";
            data.channelInfo[0].RxCtsDcs = "88.5";
            data.channelInfo[0].TxCtsDcs = "D023N";
            return data;
        }

        public static void AssertSameParts(DataApplication expected, DataApplication actual, params string[] skip)
        {
            // The loop count comes from the expected side, and parts are paired by index.
            object[] expectedParts = Parts(expected), actualParts = Parts(actual);
            for (int i = 0; i < expectedParts.Length; i++)
                AssertSame(expectedParts[i], actualParts[i], skip);
        }

        /// <summary>
        /// Object.Equals compares the boxed values, so bytes match by value and strings by content.
        /// Each property named in skip is left out, and a failure message shows the property name
        /// with both values.
        /// </summary>
        public static void AssertSame(object expected, object actual, params string[] skip)
        {
            foreach (PropertyInfo property in expected.GetType().GetProperties())
            {
                if (!skip.Contains(property.Name))
                    Assert.True(Equals(property.GetValue(expected), property.GetValue(actual)),
                        property.Name + ": " + property.GetValue(expected) + " / " + property.GetValue(actual));
            }
        }
    }
}
