/*
 * Wraps a CC-Link return code: nonzero means error, and an exception carrying the code is always
 * prebuilt.
 */
using System;

namespace Garretor.Comms.CCLink;

internal class CCLinkResult : ICCLinkResult
{
    public CCLinkResult(int ret)
    {
        ErrCode = (short)ret;
        Exception = new Exception(string.Format("CCLink访问失败,失败代码:{0}", ret));
    }

    public short ErrCode { get; }

    public Exception Exception { get; }

    public bool IsError() => ErrCode != 0;
}
