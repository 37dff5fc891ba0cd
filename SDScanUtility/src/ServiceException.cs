/*
 * Declares four empty exception types; callers can only tell these failures apart by catching each
 * type.
 */
using System;
using System.ServiceProcess;

namespace Sony.SDScanUtility
{
    class ApplicationAbordException : Exception
    {
    }

    class ApplicationCanceledOnProgressException : Exception
    {
    }

    class ServiceStopException : Exception
    {
    }

    class InternalException : Exception
    {
    }
}
