/*
 * Checks that ProductLicence refuses licence files that are absent, unsigned, or signed with a
 * signature that does not verify, and that one message is shown for a licence with no expiry date.
 * Tests write their files through WriteLicence into a folder that belongs to the test instance,
 * and AssertRefused checks each refusal. Dispose removes the folder.
 */
using System;
using System.IO;
using Xunit;
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Forms;

namespace ZALLETIA.Tests
{
    /// <summary>
    /// Licence files built here are current, for this computer and carry a feature; only the
    /// signature (or the file itself) is missing or wrong, so each must be refused.
    /// </summary>
    public class PlatformLicenceTests : IDisposable
    {
        /// <summary>
        /// This is the XML-DSig namespace. The dsa-sha1 and sha1 algorithm URIs are built by
        /// appending to it, so it also acts as their prefix.
        /// </summary>
        private const string SignatureNamespace = "http://www.w3.org/2000/09/xmldsig#";
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own uniquely named
        /// folder. The folder is created when the field is initialised and deleted in Dispose.
        /// </summary>
        private readonly string m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ZalletiaTests" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The delete is recursive, so any licence file written into the folder goes with it.
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// expiryDate is raw XML placed after LicenceFor, so String.Empty leaves the ExpiryDate
        /// element out entirely. The empty xmlns keeps the licence out of the signature namespace
        /// when it is nested in an Object element. The current machine name lets the computer check
        /// pass, so only the signature decides.
        /// </summary>
        private static string SoftwareLicence(string expiryDate)
        {
            return "<SoftwareLicence xmlns=\"\"><IssuedBy>Tests</IssuedBy><LicenceFor>Test Product</LicenceFor>" + expiryDate +
                "<EvaluationCopy>False</EvaluationCopy><LicenceType>Standalone</LicenceType>" +
                "<FeaturesLicenced><FeatureName>Test Feature</FeatureName></FeaturesLicenced>" +
                "<ComputersLicenced><ComputerName>" + Environment.MachineName + "</ComputerName></ComputersLicenced></SoftwareLicence>";
        }

        private string WriteLicence(string xml)
        {
            // The file name is fixed; each test writes at most one licence.
            string path = Path.Combine(m_Folder, "TestLicence.xml");
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// Both the overall check and the per-feature check must fail, so a licence that passes
        /// either one fails the test. The reported state is pinned as well.
        /// </summary>
        private static void AssertRefused(ProductLicence licence, ProductLicenceState state)
        {
            Assert.False(licence.IsLicenced);
            Assert.False(licence.IsFeatureLicenced("Test Feature"));
            Assert.Equal(state, licence.State);
        }

        [Fact]
        public void MissingLicenceFileIsNotLicensed()
        {
            // Nothing is written to this path, so the file does not exist.
            AssertRefused(new ProductLicence(Path.Combine(m_Folder, "MissingLicence.xml")), ProductLicenceState.FileNotFound);
        }

        [Fact]
        public void LicenceWithoutSignatureIsNotLicensed()
        {
            string path = WriteLicence(SoftwareLicence("<ExpiryDate>none</ExpiryDate>"));
            AssertRefused(new ProductLicence(path), ProductLicenceState.LicenceInvalid);
        }

        [Fact]
        public void LicenceWhoseSignatureDoesNotVerifyIsNotLicensed()
        {
            // A well-formed enveloping signature over #SoftwareLicence whose digest and value are made up.
            string path = WriteLicence(
                "<Signature xmlns=\"" + SignatureNamespace + "\"><SignedInfo>" +
                "<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />" +
                "<SignatureMethod Algorithm=\"" + SignatureNamespace + "dsa-sha1\" />" +
                "<Reference URI=\"#SoftwareLicence\"><DigestMethod Algorithm=\"" + SignatureNamespace + "sha1\" />" +
                "<DigestValue>" + Convert.ToBase64String(new byte[20]) + "</DigestValue></Reference></SignedInfo>" +
                "<SignatureValue>" + Convert.ToBase64String(new byte[40]) + "</SignatureValue>" +
                "<Object Id=\"SoftwareLicence\">" + SoftwareLicence("<ExpiryDate>none</ExpiryDate>") + "</Object></Signature>");
            AssertRefused(new ProductLicence(path), ProductLicenceState.LicenceInvalid);
        }

        [Fact]
        public void LicenceMessagesForALicenceWithoutExpiryDateShowTheExpiredDialog()
        {
            // The licence has no expiry element at all. The product name is unique for each run,
            // and DialogCloser must have answered exactly one dialog raised by
            // ShowLicenceMessages.
            ProductLicence licence = new ProductLicence(WriteLicence(SoftwareLicence(String.Empty)));
            using (DialogCloser closer = new DialogCloser())
            {
                LicenceNotificationDialog.ShowLicenceMessages("Product " + Guid.NewGuid().ToString("N"), licence);
                Assert.Equal(1, closer.Answered);
            }
        }
    }
}
