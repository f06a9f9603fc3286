/*
 * saves a one-page document encrypted with a chosen algorithm, key size, passwords and permission
 * flags, through Save or through the converter's PdfSecurityOptions, and asks qpdf and pdftotext
 * what the file allows. The assertions match the labels qpdf prints for --show-encryption, such as
 * "R = ", "file encryption method" and one "allowed"/"not allowed" line per permission. Each saved
 * file lives in the temp directory under a unique name and is deleted in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using EvoPdf;
using Xunit;
using static Tools;

public class SecurityTests
{

    /// <summary>
    /// the owner password is fixed; a null user password or a null callback leaves that setting as
    /// the document has it; the callback runs after the algorithm and key size are set and before
    /// saving; the caller deletes the returned file
    /// </summary>
    private static string Save(EncryptionAlgorithm algorithm, EncryptionKeySize keySize, string userPassword, Action<Security> permissions)
    {
        Document document = new Document();
        PdfFont font = document.AddFont(StdFontBaseFamily.Helvetica);
        document.AddPage().AddElement(new TextElement(50, 50, "Protected content", font));
        document.Security.EncryptionAlgorithm = algorithm;
        document.Security.KeySize = keySize;
        document.Security.OwnerPassword = "owner-pw";
        if (userPassword != null)
        {
            document.Security.UserPassword = userPassword;
        }
        if (permissions != null)
        {
            permissions(document.Security);
        }
        string path = Path.Combine(Path.GetTempPath(), "evopdf-sec-" + Guid.NewGuid().ToString("N") + ".pdf");
        document.Save(path);
        return path;
    }

    [Fact]
    public void EncryptedDocumentOpensOnlyWithItsPassword()
    {
        string path = Save(EncryptionAlgorithm.AES, EncryptionKeySize.EncryptKey128Bit, "user-pw", null);
        string decrypted = path + ".dec.pdf";
        try
        {
            int exitCode;
            // decrypting with the user password must succeed and give back the page text
            string output = Run("qpdf", "--password=user-pw --decrypt \"" + path + "\" \"" + decrypted + "\"", out exitCode);
            Assert.True(exitCode == 0, output);
            Assert.Contains("Protected content", Run("pdftotext", "\"" + decrypted + "\" -", out exitCode));
            // a wrong password must make --check print an invalid password message and exit
            // nonzero
            output = Run("qpdf", "--password=wrong --check \"" + path + "\"", out exitCode);
            Assert.Contains("invalid password", output);
            Assert.NotEqual(0, exitCode);
        }
        finally
        {
            File.Delete(path);
            File.Delete(decrypted);
        }
    }

    [Fact]
    public void ConverterSecurityOptionsProtectTheOutput()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.PdfSecurityOptions.UserPassword = "user-pw";
        converter.PdfSecurityOptions.OwnerPassword = "owner-pw";
        converter.PdfSecurityOptions.EncryptionAlgorithm = EncryptionAlgorithm.AES;
        // only copying is denied, so the check that low-resolution printing is still allowed shows
        // that the other bits were left set
        converter.PdfSecurityOptions.CanCopyContent = false;
        string path = Path.Combine(Path.GetTempPath(), "evopdf-sec-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllBytes(path, converter.ConvertHtml("<html><body><p>Converted</p></body></html>", ""));
        try
        {
            int exitCode;
            string output = Run("qpdf", "--password=user-pw --show-encryption \"" + path + "\"", out exitCode);
            Assert.Contains("Supplied password is user password", output);
            // no KeySize is set, and the test expects AESv2, which is 128-bit AES
            Assert.Contains("file encryption method: AESv2", output);
            Assert.Contains("extract for any purpose: not allowed", output);
            Assert.Contains("print low resolution: allowed", output);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void OwnerPasswordAloneOpensWithoutPasswordAndKeepsRestrictions()
    {
        // with no user password, any reader opens the file with the empty password, which qpdf
        // reports as the user password
        string path = Save(EncryptionAlgorithm.RC4, EncryptionKeySize.EncryptKey128Bit, null, security => security.CanPrint = false);
        try
        {
            int exitCode;
            string output = Run("qpdf", "--show-encryption \"" + path + "\"", out exitCode);
            Assert.True(exitCode == 0, output);
            Assert.Contains("Supplied password is user password", output);
            // the print restriction still holds even though no password is needed to open the file
            Assert.Contains("print low resolution: not allowed", output);
            // pdftotext can read the text without a password
            Assert.Contains("Protected content", Run("pdftotext", "\"" + path + "\" -", out exitCode));
        }
        finally
        {
            File.Delete(path);
        }
    }

    // qpdf recomputes the keys from each password: R2 (RC4 40), R3 (RC4 128), R4 (AES 128), R5 (AES 256)
    [Theory]
    [InlineData(EncryptionAlgorithm.RC4, EncryptionKeySize.EncryptKey40Bit, 2, null)]
    [InlineData(EncryptionAlgorithm.RC4, EncryptionKeySize.EncryptKey128Bit, 3, null)]
    [InlineData(EncryptionAlgorithm.AES, EncryptionKeySize.EncryptKey128Bit, 4, "AESv2")]
    [InlineData(EncryptionAlgorithm.AES, EncryptionKeySize.EncryptKey256Bit, 5, "AESv3")]
    public void KeysAreDerivedFromBothPasswords(EncryptionAlgorithm algorithm, EncryptionKeySize keySize, int revision, string method)
    {
        string path = Save(algorithm, keySize, "user-pw", null);
        try
        {
            int exitCode;
            string user = Run("qpdf", "--password=user-pw --show-encryption \"" + path + "\"", out exitCode);
            Assert.Contains("R = " + revision, user);
            Assert.Contains("Supplied password is user password", user);
            // the RC4 rows pass null, since the check is only made for the AES methods
            if (method != null)
            {
                Assert.Contains("file encryption method: " + method, user);
            }
            string owner = Run("qpdf", "--password=owner-pw --show-encryption \"" + path + "\"", out exitCode);
            // the same file must also accept the owner password, so both key derivations must be
            // right
            Assert.Contains("Supplied password is owner password", owner);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Theory]
    [InlineData(EncryptionAlgorithm.RC4, EncryptionKeySize.EncryptKey40Bit)]
    [InlineData(EncryptionAlgorithm.RC4, EncryptionKeySize.EncryptKey128Bit)]
    [InlineData(EncryptionAlgorithm.AES, EncryptionKeySize.EncryptKey128Bit)]
    [InlineData(EncryptionAlgorithm.AES, EncryptionKeySize.EncryptKey256Bit)]
    public void PermissionBitsAreWrittenForEachAlgorithm(EncryptionAlgorithm algorithm, EncryptionKeySize keySize)
    {
        string path = Save(algorithm, keySize, "user-pw", security =>
        {
            security.CanPrint = false;
            security.CanCopyContent = false;
            // three permissions are cleared while annotations are left alone, and the asserts
            // check both sides
            security.CanEditContent = false;
        });
        try
        {
            int exitCode;
            string output = Run("qpdf", "--password=user-pw --show-encryption \"" + path + "\"", out exitCode);
            Assert.Contains("print low resolution: not allowed", output);
            Assert.Contains("extract for any purpose: not allowed", output);
            Assert.Contains("modify other: not allowed", output);
            Assert.Contains("modify annotations: allowed", output);
            // revision 2, used for 40-bit keys, has no assembly bit of its own, so for it the test
            // checks forms, which stay allowed
            Assert.Contains(keySize == EncryptionKeySize.EncryptKey40Bit ? "modify forms: allowed" : "modify document assembly: allowed", output);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void EachPermissionClearsItsOwnBit()
    {
        // each pair is a Security property name and the qpdf line expected once that property
        // alone is false
        string[][] cases =
        {
            new[] { "CanPrintHighResolution", "print high resolution: not allowed" },
            new[] { "CanCopyAccessibilityContent", "extract for accessibility: not allowed" },
            new[] { "CanEditAnnotations", "modify annotations: not allowed" },
            new[] { "CanFillFormFields", "modify forms: not allowed" },
            new[] { "CanAssembleDocument", "modify document assembly: not allowed" },
        };
        foreach (string[] item in cases)
        {
            // reflection sets the named property to false; with no user password,
            // --show-encryption below needs no password
            string path = Save(EncryptionAlgorithm.AES, EncryptionKeySize.EncryptKey128Bit, null, security => typeof(Security).GetProperty(item[0]).SetValue(security, false));
            try
            {
                int exitCode;
                string output = Run("qpdf", "--show-encryption \"" + path + "\"", out exitCode);
                Assert.Contains(item[1], output);
                // low-resolution printing must stay allowed, showing that clearing one permission
                // left the print bit set
                Assert.Contains("print low resolution: allowed", output);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
