using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

using TorriRa.Communications;

namespace TorriRa.Common.Licensing
{
    /// <summary>
    /// A decoded licence key. The key is an XML document, UTF-8 encoded:
    /// License/UniqueID, CustomerName, NumberOfSeats, MeshIdSuffix (optional), enveloped in an
    /// XML signature of the licence issuer. Decode accepts a key only when that signature verifies
    /// against the issuer's public key, embedded as VerificationKeyResource (an RSAKeyValue). That
    /// key is not part of this source tree, so here no key verifies and every licence is refused.
    /// </summary>
    public sealed class License
    {
        internal const string VerificationKeyResource = "TorriRa.Sdk.Common.Licensing.LicenseVerificationKey.xml";

        private readonly Guid _UniqueID;
        private readonly string _CustomerName;
        private readonly int _NumberOfSeats;
        private readonly string _MeshIdSuffix;

        private License(Guid uniqueID, string customerName, int numberOfSeats, string meshIdSuffix)
        {
            _UniqueID = uniqueID;
            _CustomerName = customerName;
            _NumberOfSeats = numberOfSeats;
            _MeshIdSuffix = meshIdSuffix;
        }

        public Guid UniqueID
        {
            get { return _UniqueID; }
        }

        public string CustomerName
        {
            get { return _CustomerName; }
        }

        public int NumberOfSeats
        {
            get { return _NumberOfSeats; }
        }

        /// <summary>
        /// Names the peer mesh of the licence; null means the default mesh.
        /// </summary>
        public string MeshIdSuffix
        {
            get { return _MeshIdSuffix; }
        }

        /// <summary>
        /// Decodes and verifies a licence key; throws CommunicationException when the key is not a
        /// licence signed by the issuer.
        /// </summary>
        public static License Decode(byte[] licenseKey)
        {
            if (licenseKey == null || licenseKey.Length == 0)
            {
                throw new CommunicationException("Communications.Error.InvalidLicense");
            }

            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            try
            {
                using (MemoryStream stream = new MemoryStream(licenseKey))
                {
                    document.Load(stream);
                }
            }
            catch (XmlException e)
            {
                throw new CommunicationException(e, "Communications.Error.InvalidLicense");
            }

            if (!IsSignedByIssuer(document))
            {
                throw new CommunicationException("Communications.Error.InvalidLicense");
            }

            XmlElement root = document.DocumentElement;
            try
            {
                XmlNode meshIdSuffix = root.SelectSingleNode("MeshIdSuffix");
                return new License(
                    new Guid(root.SelectSingleNode("UniqueID").InnerText),
                    root.SelectSingleNode("CustomerName").InnerText,
                    Int32.Parse(root.SelectSingleNode("NumberOfSeats").InnerText),
                    meshIdSuffix == null ? null : meshIdSuffix.InnerText);
            }
            catch (Exception e)
            {
                throw new CommunicationException(e, "Communications.Error.InvalidLicense");
            }
        }

        private static bool IsSignedByIssuer(XmlDocument document)
        {
            if (document.DocumentElement == null || document.DocumentElement.Name != "License")
            {
                return false;
            }
            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }

            using (Stream keyStream = typeof(License).Assembly.GetManifestResourceStream(VerificationKeyResource))
            {
                if (keyStream == null)
                {
                    return false;
                }
                using (RSACryptoServiceProvider issuerKey = new RSACryptoServiceProvider())
                using (StreamReader reader = new StreamReader(keyStream))
                {
                    issuerKey.PersistKeyInCsp = false;
                    issuerKey.FromXmlString(reader.ReadToEnd());
                    SignedXml signedXml = new SignedXml(document);
                    signedXml.LoadXml((XmlElement)signatures[0]);
                    return signedXml.CheckSignature(issuerKey);
                }
            }
        }
    }
}
