/*
 * Driver call outcome: error code, exception, and an error test.
 */
using System;

namespace Garretor.Comms.CCLink;

public interface ICCLinkResult
{
    short ErrCode { get; }

    Exception Exception { get; }

    bool IsError();
}
