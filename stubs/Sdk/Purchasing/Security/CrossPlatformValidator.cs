// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.CrossPlatformValidator (local receipt validation).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Checks a unified receipt for real: it must come from the stand-in store, carry a payload signed
    /// by the key given here (the store's public key, from GooglePlayTangle), and name this app's
    /// bundle id. Anything else throws an IAPSecurityException.
    /// </summary>
    public class CrossPlatformValidator
    {
        private readonly byte[] googlePublicKey;
        /// <summary>
        /// Stored but never read: receipts are checked against googlePublicKey alone, whereas Unity
        /// IAP validates App Store receipts with this root certificate.
        /// </summary>
        private readonly byte[] appleRootCert;
        private readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.googlePublicKey = googlePublicKey;
            this.appleRootCert = appleRootCert;
            this.appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt))
                throw new InvalidReceiptDataException("Empty receipt");
            string store, payload, signature;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(unityIAPReceipt))
                {
                    JsonElement root = doc.RootElement;
                    store = root.GetProperty("Store").GetString();
                    payload = root.GetProperty("Payload").GetString();
                    signature = root.TryGetProperty("Signature", out JsonElement sig) ? sig.GetString() : null;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidReceiptDataException("Malformed receipt: " + ex.Message);
            }
            // Unity IAP accepts Google Play and Apple store receipts here; this stub passes only
            // receipts whose Store is StandInStore.StoreName, so a real store's receipt throws
            // StoreNotSupportedException.
            if (store != StandInStore.StoreName)
                throw new StoreNotSupportedException("Store not supported: " + store);
            if (string.IsNullOrEmpty(payload) || string.IsNullOrEmpty(signature))
                throw new InvalidReceiptDataException("Receipt has no signed payload");
            if (googlePublicKey == null || googlePublicKey.Length == 0)
                throw new InvalidSignatureException("No public key to check the signature with");

            bool signatureValid;
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(googlePublicKey, out _);
                    signatureValid = rsa.VerifyData(Encoding.UTF8.GetBytes(payload), Convert.FromBase64String(signature),
                        HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidSignatureException("Signature check failed: " + ex.Message);
            }
            if (!signatureValid)
                throw new InvalidSignatureException("Receipt signature does not match");

            try
            {
                using (JsonDocument doc = JsonDocument.Parse(payload))
                {
                    JsonElement p = doc.RootElement;
                    string packageName = p.GetProperty("packageName").GetString();
                    if (appBundleId != null && packageName != appBundleId)
                        throw new InvalidBundleIdException("Receipt is for " + packageName + ", not " + appBundleId);
                    return new IPurchaseReceipt[]
                    {
                        new GooglePlayReceipt(
                            p.GetProperty("productId").GetString(),
                            p.GetProperty("transactionId").GetString(),
                            packageName,
                            p.GetProperty("purchaseToken").GetString(),
                            DateTimeOffset.FromUnixTimeMilliseconds(p.GetProperty("purchaseTime").GetInt64()).UtcDateTime,
                            (GooglePurchaseState)p.GetProperty("purchaseState").GetInt32())
                    };
                }
            }
            catch (IAPSecurityException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidReceiptDataException("Malformed receipt payload: " + ex.Message);
            }
        }
    }
}
