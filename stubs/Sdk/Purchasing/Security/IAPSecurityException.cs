// Stand-in for Unity IAP's receipt validation exceptions (IAPSecurityException and its kinds).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException(string message) : base(message)
        {
        }
    }

    public class InvalidSignatureException : IAPSecurityException
    {
        public InvalidSignatureException(string message) : base(message)
        {
        }
    }

    public class InvalidBundleIdException : IAPSecurityException
    {
        public InvalidBundleIdException(string message) : base(message)
        {
        }
    }

    public class StoreNotSupportedException : IAPSecurityException
    {
        public StoreNotSupportedException(string message) : base(message)
        {
        }
    }
}
