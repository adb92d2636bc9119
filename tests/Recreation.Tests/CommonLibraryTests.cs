/*
 * Runs the shared helpers against the test environment. Logs are packed into a feedback zip with
 * private values masked, connect info makes a hex round trip, and versions are compared. Further
 * tests format the transfer list, run SQLite batches, make DPAPI fail, parse agreement JSON, copy
 * properties by name, copy folders and decide on TLS certificates. Some tests change process-wide
 * state such as log files, the database pool, the CommonContext paths and the connect info, so the
 * class belongs to the shared test collection.
 */
using MemoSpace.Helpers;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model.Agreement;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.Transmit;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// xUnit runs classes of the same collection one after another, so these tests never overlap
    /// DeviceTests, which also writes CommonContext and the databases.
    /// </summary>
    [Collection("Database")]
    public class CommonLibraryTests
    {
        [Fact]
        public void FeedbackPackageHoldsTheLogsWithPrivateValuesMaskedAndTheQuestion()
        {
            // The test expects the written line to keep only the first two and last two characters
            // of the match id, as ma****67, and never the full value.
            SystemLogHelper.WriteLogInfo("hdc info completed, MatchId:match-1234567", "match-1234567");
            string zipFile = Path.Combine(TestEnvironment.Root, "feedback.zip");

            // Both later reads find the log entry and the question entry, so the second call has
            // to add to the archive the first call wrote.
            Assert.True(ZIPHelper.CompressDirectory(CommonContext.CommonPathItem.LogRootPath, zipFile));
            Assert.True(ZIPHelper.CompressEntry(zipFile, "Question.log", Encoding.UTF8.GetBytes("question text")));

            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                // Entry names are relative to the log root: App, then today's date as yyyy-MM-dd,
                // then Info.txt. Single fails on zero or several matches.
                ZipArchiveEntry log = archive.Entries.Single(entry => entry.FullName == "App/" + DateTime.Now.ToString("yyyy-MM-dd") + "/Info.txt");
                string text = new StreamReader(log.Open()).ReadToEnd();
                Assert.Contains("MatchId:ma****67", text);
                Assert.DoesNotContain("match-1234567", text);
                Assert.Equal("question text", new StreamReader(archive.GetEntry("Question.log").Open()).ReadToEnd());
            }
        }

        [Fact]
        public void ConnectInfoHandedOverAsHexJsonIsReadBack()
        {
            // The field names mix snake_case and camelCase, and the asserts pin the mapping, e.g.
            // token_data to DataToken and httpUrlData to DataHttpUrl. The user name is non-ASCII
            // text.
            string json = "{\"code\":0,\"matchId\":\"m1\",\"encrypted\":{\"http_url\":\"http://127.0.0.1:8080/\",\"httpUrlData\":\"http://127.0.0.1:8081/\",\"session\":\"s\",\"token_data\":\"t\",\"safeMode\":1,\"user\":\"用户\"}}";

            // ToStringHex encodes the text and UnHex decodes it before ToObject parses it, so the
            // chain only passes if neither side loses the multibyte user name.
            PushHdcConnectInfo info = StringHelper.UnHex(json.ToStringHex()).ToObject<PushHdcConnectInfo>();

            Assert.Equal("m1", info.MatchId);
            Assert.Equal("http://127.0.0.1:8080/", info.Encrypted.HttpUrl);
            Assert.Equal("http://127.0.0.1:8081/", info.Encrypted.DataHttpUrl);
            Assert.Equal("t", info.Encrypted.DataToken);
            Assert.Equal(1, info.Encrypted.SafeMode);
            Assert.Equal("用户", info.Encrypted.User);
        }

        [Theory]
        [InlineData("11.1.9.303", "11.1.10.1", true)]
        [InlineData("11.1.9.303", "11.1.9.303", false)]
        [InlineData("11.1.9.303", "9.9.9.999", false)]
        [InlineData("11.1.9.303", "", false)]
        public void UpdateIsOfferedOnlyForAHigherVersion(string current, string offered, bool expected)
        {
            Assert.Equal(expected, SystemHelper.CompareVersion(current, offered));
        }

        [Fact]
        public void TransferListShowsSizesAndCompletionDates()
        {
            DateTime day = new DateTime(2026, 3, 4, 12, 0, 0, DateTimeKind.Local);
            // MTime goes through ConvertDateTimeToInt while CompletedTime is Unix seconds, yet
            // both must show the same local day.
            TranDownEntify download = new TranDownEntify { Size = 1536, MTime = day.ConvertDateTimeToInt() };
            TranSynEntify synced = new TranSynEntify { Size = 5L * 1024 * 1024, CompletedTime = new DateTimeOffset(day).ToUnixTimeSeconds() };

            // 1536 / 1024 = 1.5 gives 1.50KB with two decimals, and 5 × 1024 × 1024 gives 5.00MB.
            // 512 is below 1024, so it stays in bytes with no decimals.
            Assert.Equal("1.50KB", download.SizeStr);
            // The completion text is the date with slashes plus a trailing " - ", and the test
            // pins that exact text.
            Assert.Equal("2026/03/04 - ", download.CompleteTime);
            Assert.Equal("5.00MB", synced.SizeStr);
            Assert.Equal("2026/03/04 - ", synced.CompleteTimeStr);
            Assert.Equal("512B", SizeConversionHelper.ByteConversionGBMBKB(512));
        }

        [Fact]
        public void ABatchWithAFailingStatementReportsFailureAndWritesNothing()
        {
            // A new GUID folder per run gives a fresh database file, so the row counts below start
            // at zero.
            DBHelper db = new DBHelper(Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"), "batch.db"), "batch");
            Assert.True(db.Exec("create table t(v text)"));

            // The second statement names a missing table. Both forms must report false, and the
            // count of 0 afterwards shows the first insert was undone too.
            Assert.False(db.BatchExec(new[] { "insert into t values('a')", "insert into missing values('b')" }));
            Assert.False(db.BatchExec(new[] { "insert into t values(?)", "insert into missing values(?)" }, new[] { new[] { "a" }, new[] { "b" } }));
            Assert.Equal("0", db.QueryObject("select count(0) from t", null));

            // Value arrays pair with statements by position: "a" binds to the first statement's ?,
            // and "b" to the second's.
            Assert.True(db.BatchExec(new[] { "insert into t values(?)", "insert into t values(?)" }, new[] { new[] { "a" }, new[] { "b" } }));
            Assert.Equal("2", db.QueryObject("select count(0) from t", null));
            // Every statement of the batches was finalized, so the database closes.
            DBPool.RemoveDB(db);
            Assert.True(db.Close());
        }

        [Fact]
        public void DataThatCannotBeUnprotectedGivesNoPlainText()
        {
            // Five arbitrary bytes are no protected blob, and the test expects null instead of an
            // exception. The out value is not used.
            Assert.Null(DPAPIHelper.Decrypt(new byte[] { 1, 2, 3, 4, 5 }, new byte[0], out _));
        }

        [Fact]
        public void AgreementModelsReadTheCountryAndDeveloperNameAsText()
        {
            // Assert.Equal<object> compares as objects, so it passes whatever the declared
            // property type is, as long as the parsed value equals the string.
            AgreementInformationResponse info = "{\"agrType\":930,\"country\":\"CN\",\"latestBranchId\":1}".ToObject<AgreementInformationResponse>();
            DeveloperSignatureInfo signature = "{\"agrType\":930,\"contractApplication\":{\"prmId\":7,\"developerName\":\"Example Dev\"}}".ToObject<DeveloperSignatureInfo>();

            Assert.Equal<object>("CN", info.Country);
            Assert.Equal<object>("Example Dev", signature.ContractApplication.DeveloperName);
        }

        /// <summary>
        /// Source type for the copy: Name and Size have counterparts in the target type below.
        /// </summary>
        private class SourceItem
        {
            public string Name { get; set; }
            public long Size { get; set; }
        }

        /// <summary>
        /// The properties come in another order than in the source, so the copy must match them by
        /// name. Path has no source property and must stay null.
        /// </summary>
        private class TargetItem
        {
            public long Size { get; set; }
            public string Path { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void CopyToListCopiesEachPropertyByName()
        {
            // Assert.Single also checks that one source item yields exactly one copy.
            TargetItem copy = Assert.Single(DataSourceHelper.CopyToList<SourceItem, TargetItem>(new ObservableCollection<SourceItem> { new SourceItem { Name = "a.txt", Size = 5 } }));

            Assert.Equal("a.txt", copy.Name);
            Assert.Equal(5, copy.Size);
            Assert.Null(copy.Path);
        }

        [Fact]
        public void CopyingAMissingFolderFails()
        {
            // The helper lets DirectoryNotFoundException escape for a missing source; it reports
            // no status instead.
            Assert.Throws<DirectoryNotFoundException>(() => FileUtils.CopyFolder(Path.Combine(TestEnvironment.Root, "missing"), Path.Combine(TestEnvironment.Root, "copy")));
        }

        [Fact]
        public void ACertificateOfAnotherHostIsRefusedUnlessTheDeviceIssuedIt()
        {
            using ECDsa caKey = ECDsa.Create();
            using ECDsa leafKey = ECDsa.Create();
            // A self-signed CA, marked as a CA by the basic constraints extension, signs the leaf
            // below.
            CertificateRequest caRequest = new CertificateRequest("CN=Device CA", caKey, HashAlgorithmName.SHA256);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            // The CA runs from a day back to two days ahead, so the leaf's validity up to tomorrow
            // lies inside it.
            X509Certificate2 ca = caRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(2));
            X509Certificate2 leaf = new CertificateRequest("CN=device", leafKey, HashAlgorithmName.SHA256).Create(ca, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1), new byte[] { 1 });
            using X509Chain chain = new X509Chain();
            // Allowing an unknown root lets the chain build without installing the CA in a machine
            // store. The built chain is only passed to the callback.
            chain.ChainPolicy.ExtraStore.Add(ca);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            chain.Build(leaf);

            // Saves the global app root and connect info so finally can put them back for later
            // tests in the collection.
            string appRoot = CommonContext.CommonPathItem.AppRootPath;
            HDCConnectInfoModel saved = CommonContext.Current.HDCConnectInfo;
            CommonContext.CommonPathItem.AppRootPath = Path.Combine(TestEnvironment.Root, "app");
            Directory.CreateDirectory(CommonContext.CommonPathItem.AppRootPath);
            // The name CAHelper gives: config\cacert.pem under the program folder.
            File.WriteAllText(Path.Combine(CommonContext.CommonPathItem.AppRootPath, "config\\cacert.pem"), ca.ExportCertificatePem());
            // CertIssuer equals the CA's subject name, while the URL host differs from the hosts
            // the requests use.
            CommonContext.Current.HDCConnectInfo = new HDCConnectInfoModel { HttpsUrl = "https://192.168.3.10:8443/", CertIssuer = "Device CA" };
            try
            {
                SslPolicyErrors otherName = SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors;
                // With CertIssuer naming the leaf's issuer, the test expects a name mismatch
                // together with chain errors to be accepted.
                Assert.True(CAHelper.CheckValidationResult(WebRequest.Create("https://127.0.0.1:7001/"), leaf, chain, otherName));
                CommonContext.Current.HDCConnectInfo.CertIssuer = "Another CA";
                // With another issuer configured, the test still expects a chain error alone to be
                // accepted.
                Assert.True(CAHelper.CheckValidationResult(WebRequest.Create("https://cloud.test/"), leaf, chain, SslPolicyErrors.RemoteCertificateChainErrors));
                // A name mismatch on top of it is refused once the issuer no longer matches.
                Assert.False(CAHelper.CheckValidationResult(WebRequest.Create("https://cloud.test/"), leaf, chain, otherName));
            }
            finally
            {
                // Restoring in finally keeps a failed assert from leaving the test app root and
                // connect info for other tests.
                CommonContext.CommonPathItem.AppRootPath = appRoot;
                CommonContext.Current.HDCConnectInfo = saved;
            }
        }
    }
}
