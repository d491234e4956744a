// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security). There is no store key here, so
// no receipt can be checked and CrossPlatformValidator.Validate refuses every one with IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public GooglePlayReceipt(string productID, string transactionID) { this.productID = productID; this.transactionID = transactionID; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public AppleInAppPurchaseReceipt(string productID, string transactionID) { this.productID = productID; this.transactionID = transactionID; }
    }

    /// <summary>The Google Play public key the validator checks signatures with: none in this build.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>The Apple root certificate the validator checks receipts with: none in this build.</summary>
    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class CrossPlatformValidator
    {
        readonly byte[] m_GooglePublicKey;
        readonly byte[] m_AppleRootCert;
        readonly string m_AppId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            m_GooglePublicKey = googlePublicKey ?? new byte[0];
            m_AppleRootCert = appleRootCert ?? new byte[0];
            m_AppId = appBundleId;
        }

        /// <summary>Checks a receipt's signature against the store keys. With no key nothing can be checked, so
        /// every receipt is refused.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt)) throw new IAPSecurityException("Receipt is empty.");
            throw new IAPSecurityException("No store key in this build to check the receipt of " + m_AppId + " with ("
                + m_GooglePublicKey.Length + " + " + m_AppleRootCert.Length + " key bytes given).");
        }
    }
}
