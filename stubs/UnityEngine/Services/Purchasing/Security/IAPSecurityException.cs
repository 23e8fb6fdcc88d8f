// Stand-in of the Unity engine: UnityEngine.Purchasing.Security.IAPSecurityException (a receipt that fails validation).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }
}
