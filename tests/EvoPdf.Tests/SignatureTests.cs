/*
 * makes a self-signed certificate and a PFX with openssl in a per-test temp directory and loads it
 * through DigitalCertificatesStore. One test signs a one-page document and has qpdf and pdfsig
 * check it, then flips one byte and expects the signature to fail. The other compares the loaded
 * certificate's fields and lookups with what openssl reports, and checks that a wrong PFX password
 * throws. Each test deletes its directory in finally.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using EvoPdf;
using Xunit;
using static Tools;

public class SignatureTests
{

    // a self-signed certificate and its key in a PFX made by openssl (PKCS#12 with the 3DES/SHA-1 algorithms Mono reads)
    private static string CreatePfx(string directory)
    {
        int exitCode;
        string key = Path.Combine(directory, "key.pem");
        string certificate = Path.Combine(directory, "cert.pem");
        string pfx = Path.Combine(directory, "signer.pfx");
        // a 2048-bit RSA key left unencrypted (-nodes) and a certificate valid for 30 days whose
        // subject is also its issuer
        string output = Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 30 -subj \"/CN=Test Signer/O=EvoPdf Tests\" -keyout \"" + key + "\" -out \"" + certificate + "\"", out exitCode);
        Assert.True(exitCode == 0, output);
        // the export password here must match the one the tests pass to GetCertificates
        output = Run("openssl", "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -passout pass:secret -inkey \"" + key + "\" -in \"" + certificate + "\" -out \"" + pfx + "\"", out exitCode);
        Assert.True(exitCode == 0, output);
        return pfx;
    }

    private static string TempDirectory()
    {
        string directory = Path.Combine(Path.GetTempPath(), "evopdf-sig-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        return directory;
    }

    [Fact]
    public void SignedDocumentIsValidUntilAByteChanges()
    {
        string directory = TempDirectory();
        try
        {
            DigitalCertificate certificate = DigitalCertificatesStore.GetCertificates(CreatePfx(directory), "secret")[0];
            Document document = new Document();
            PdfFont font = document.AddFont(StdFontBaseFamily.Helvetica);
            PdfPage page = document.AddPage();
            page.AddElement(new TextElement(50, 50, "Signed content", font));
            // the signature's visible box is 200 by 50 at (50, 100)
            DigitalSignatureElement signature = new DigitalSignatureElement(new RectangleF(50, 100, 200, 50), certificate);
            signature.Reason = "Approval";
            signature.Location = "Test Lab";
            signature.ContactInfo = "signer@example.com";
            page.AddElement(signature);
            string path = Path.Combine(directory, "signed.pdf");
            document.Save(path);

            int exitCode;
            string output = Run("qpdf", "--check \"" + path + "\"", out exitCode);
            Assert.True(exitCode == 0, output);
            output = Run("pdfsig", "\"" + path + "\"", out exitCode);
            Assert.Contains("Signer Certificate Common Name: Test Signer", output);
            Assert.Contains("Signature is Valid", output);
            // pdfsig must report the whole file as covered, so every byte outside the signature
            // value is under the digest
            Assert.Contains("Total document signed", output);
            // the file is read as single-byte text to find /Reason and /Location written as
            // literal strings
            string dictionary = File.ReadAllText(path, System.Text.Encoding.GetEncoding(28591));
            Assert.Contains("/Reason (Approval)", dictionary);
            Assert.Contains("/Location (Test Lab)", dictionary);

            byte[] data = File.ReadAllBytes(path);
            // byte 10 lies near the start of the file, inside the signed range, so the digest no
            // longer matches
            data[10] ^= 0x01;
            File.WriteAllBytes(path, data);
            output = Run("pdfsig", "\"" + path + "\"", out exitCode);
            Assert.DoesNotContain("Signature is Valid", output);
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void CertificatesAreLoadedAndFound()
    {
        string directory = TempDirectory();
        try
        {
            string pfx = CreatePfx(directory);
            DigitalCertificatesCollection certificates = DigitalCertificatesStore.GetCertificates(File.ReadAllBytes(pfx), "secret");
            Assert.Equal(1, certificates.Count);
            DigitalCertificate certificate = certificates[0];
            Assert.Equal("Test Signer", certificate.Subject);
            Assert.Equal("Test Signer", certificate.Issuer);
            // -days 30 means the certificate must already be valid and still valid 29 days from
            // now
            Assert.True(certificate.StartDate <= DateTime.UtcNow && certificate.EndDate > DateTime.UtcNow.AddDays(29));
            int exitCode;
            // openssl prints "serial=HEX", and Substring(7) drops the seven-character "serial="
            // prefix
            string serial = Run("openssl", "x509 -noout -serial -in \"" + Path.Combine(directory, "cert.pem") + "\"", out exitCode).Trim().Substring(7);
            // the clone keeps Array.Reverse from changing the certificate's own array; reversing
            // puts the serial in the order openssl prints
            byte[] serialNumber = (byte[])certificate.SerialNumber.Clone();
            Array.Reverse(serialNumber);
            // BitConverter gives uppercase hex joined by hyphens, so removing the hyphens gives
            // the same form as openssl
            Assert.Equal(serial, BitConverter.ToString(serialNumber).Replace("-", ""));
            Assert.NotNull(certificates.GetCertBySubject("Test Signer"));
            Assert.NotNull(certificates.GetCertByIssuer("Test Signer"));
            Assert.NotNull(certificates.GetCertBySerialNumber(certificate.SerialNumber));
            Assert.Null(certificates.GetCertBySubject("Somebody Else"));
            // a wrong PFX password must throw PdfDocumentException and not return an empty
            // collection
            Assert.Throws<PdfDocumentException>(() => DigitalCertificatesStore.GetCertificates(pfx, "wrong password"));
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }
}
