/*
 * Declares result codes, step states, sub-audio kinds, a read/write direction and callback
 * delegate signatures across two namespace blocks, with no logic of its own.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order (SUCCESS is 0, ILLEAGE_PORT is 12),
    /// so inserting or reordering members changes the numbers of those that follow.
    /// </summary>
    public enum RESULT_STATE
    {
        SUCCESS,
        ILLEGAL_DATA,
        ILLEAGE_MODEL,
        ILLEAGE_PWD,
        FAIL,
        ILLEAGE_FREDBAND,
        ILLEAGE_HANDSHAKE,
        CHECK_ERROR,
        WRITECODESUCCESS,
        WRITECODEFAIL,
        READCODESUCCESS,
        READCODEFAIL,
        ILLEAGE_PORT
    }

    /// <summary>
    /// Callback signature that passes a STATE value together with a port name string.
    /// </summary>
    public delegate void RWState(STATE state, string portname);

    public delegate void RefreshLabelPageText(int currentIndex, int count);
}
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Numbered from 0 in declaration order, STATE_HANDSHAKE1 is 0 and STATE_END2 is 48, so code
    /// that compares or stores these as integers depends on that order.
    /// </summary>
    public enum STATE
    {
        STATE_HANDSHAKE1,
        STATE_HANDSHAKE2,
        STATE_HANDSHAKE3,
        STATE_HANDSHAKE4,
        STATE_HANDSHAKE5,
        STATE_PWD1,
        STATE_PWD2,
        STATE_PWD3,
        STATE_PWD4,
        STATE_MODEL1,
        STATE_MODEL2,
        STATE_MODEL3,
        STATE_MODEL4,
        STATE_READ1,
        STATE_READ2,
        STATE_READ3,
        STATE_READ4,
        STATE_READ5,
        STATE_READ6,
        STATE_WRITE1,
        STATE_WRITE2,
        STATE_WRITE3,
        STATE_WRITE4,
        STATE_WRITE5,
        STATE_WRITE6,
        STATE_WRITECODE1,
        STATE_WRITECODE2,
        STATE_WRITECODE3,
        STATE_WRITECODE4,
        STATE_WRITECODE5,
        STATE_WRITECODE6,
        STATE_WRITECODE7,
        STATE_WRITECODE8,
        STATE_WRITECODE9,
        STATE_WRITECODE10,
        STATE_WRITECODE11,
        STATE_WRITECODE12,
        STATE_READCODE1,
        STATE_READCODE2,
        STATE_READCODE3,
        STATE_READCODE4,
        STATE_READCODE5,
        STATE_READCODE6,
        STATE_READCODE7,
        STATE_READCODE8,
        STATE_READCODE9,
        STATE_READCODE10,
        STATE_END1,
        STATE_END2
    }

    internal enum SUBAUDIO_TYPE
    {
        CTCSS,
        CDCSS
    }

    public enum WRIFREQ_DIR
    {
        DIR_READ,
        DIR_WRITE
    }

    public delegate void comState(string portname);
}
