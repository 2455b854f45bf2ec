using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GatewayStandIn;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.CertificationTool.SimpleView;
using MileBex.Modules.CertificationTool.SimpleView.Helpers;
using MileBex.Modules.Kernel.Services;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// The certification tool: loading a certification file, running it against a device through
    /// the gateway stand-in, and the byte conversions its comparison uses.
    /// </summary>
    public class CertificationTests : IDisposable
    {
        /// <summary>
        /// The model needs a view; this one ignores it.
        /// </summary>
        private class NoView : ICertificationView
        {
            public void SetModel(ICertificationPresentationModel model) { }
        }

        private readonly Gateway gateway = new Gateway();
        private readonly EventAggregator aggregator = new EventAggregator();
        private readonly SerialConnection connection;
        private readonly CertificationPresentationModel model;
        private readonly string file = Path.GetTempFileName();

        /// <summary>
        /// Opened on the gateway's port so that RunTests receives the telegrams the tests send
        /// through it.
        /// </summary>
        public CertificationTests()
        {
            connection = new SerialConnection { Port = gateway.PortName, Service = new CommunicationService(aggregator) };
            connection.OpenCommand.Execute(null);
            model = new CertificationPresentationModel(new NoView(), aggregator, null);
        }

        /// <summary>
        /// The connection is closed before its gateway goes away; the temporary file is removed
        /// last.
        /// </summary>
        public void Dispose()
        {
            connection.CloseCommand.Execute(null);
            gateway.Dispose();
            File.Delete(file);
        }

        /// <summary>
        /// Wraps the cases in one A5-02-05 profile and returns LoadFile's result.
        /// </summary>
        private bool Load(string testCases)
        {
            File.WriteAllText(file, "<ProfileCertification><EEP rorg=\"A5\" func=\"02\" type=\"05\">" + testCases + "</EEP></ProfileCertification>");
            return model.LoadFile(file);
        }

        /// <summary>
        /// Every step times out after 1000 ms. Without a DataSet, a step takes any telegram.
        /// </summary>
        private static string Step(string name, string dataSet = "")
        {
            return "<Step timeoutInMs=\"1000\"><Name>" + name + "</Name>" + dataSet + "</Step>";
        }

        [Fact]
        public void ACertificationFileLoadsAsATreeOfNotExecutedCasesTestsAndSteps()
        {
            Assert.True(Load("<TestCase Name=\"A\"><Test Name=\"A1\">" + Step("s1") + Step("s2") + "</Test><Test Name=\"A2\">" + Step("s3") + "</Test></TestCase>"
                + "<TestCase Name=\"B\"><Test Name=\"B1\">" + Step("s4") + "</Test></TestCase>"));

            Assert.Equal(file, CertificationPresentationModel.FileName);
            // Counts tests (A1, A2, B1), not cases or steps.
            Assert.Equal(3, model.NumberOfTests);
            Assert.Equal(new[] { "A", "B" }, model.TestCases.Select(c => c.Name));
            Assert.Equal(new[] { "A1", "A2" }, model.TestCases[0].TestList.Select(t => t.Name));
            Assert.Equal(new[] { "s1", "s2" }, model.TestCases[0].TestList[0].StepList.Select(s => s.Name));
            Assert.All(model.TestCases.Select(c => c.Status)
                .Concat(model.TestCases.SelectMany(c => c.TestList).Select(t => t.Status))
                .Concat(model.TestCases.SelectMany(c => c.TestList).SelectMany(t => t.StepList).Select(s => s.Status)),
                status => Assert.Equal(TestStatus.NotExecuted, status));
        }

        [Fact]
        public void TheReportsResultsHeaderSpansAllThreeColumnsForOneTestCase()
        {
            Load("<TestCase Name=\"A\"><Test Name=\"A1\">" + Step("s1") + "</Test></TestCase>");

            // CallTableResult is private and found by name, so renaming it breaks this test.
            var table = (iTextSharp.text.pdf.PdfPTable)typeof(MileBex.Modules.CertificationTool.ExportReport)
                .GetMethod("CallTableResult", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { model.TestCases, "Report", false });
            Assert.Equal(3, table.Rows[0].GetCells()[0].Colspan);
        }

        [Fact]
        public void OpeningTheTestDetailsKeepsTheSavedTesterDetails()
        {
            // Found by type and property name through reflection, so renaming the Settings class
            // or Default breaks this test.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(TestDetailsPresentationModel).Assembly
                .GetType("MileBex.Modules.CertificationTool.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["NameoftheTester"] = "Ada";
            settings.Save();

            new TestDetailsPresentationModel();
            settings.Reload();
            Assert.Equal("Ada", settings["NameoftheTester"]);
            // Restores the defaults so the saved name does not carry into later runs.
            settings.Reset();
        }

        [Fact]
        public void ABrokenFileDoesNotLoad()
        {
            File.WriteAllText(file, "<ProfileCertification><EEP>");
            // Both loaders report the broken XML instead of throwing, and TestCases stays null.
            Assert.Null(new MileBex.Modules.CertificationTool.WrapperTestCase().XMLTestCase(file));
            Assert.False(model.LoadFile(file));
            Assert.Null(model.TestCases);
        }

        /// <summary>
        /// The first step wants byte 0 to be 0x1_ (low nibble ignored) and byte 1 within 0x05..0x20;
        /// the second takes any telegram. The device sends its telegram until the run ends; with no
        /// data it sends none.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x1A, 0x05 }, TestStatus.Success, TestStatus.Success)]
        [InlineData(new byte[] { 0x2A, 0x05 }, TestStatus.Failed, TestStatus.Skipped)]
        [InlineData(new byte[] { 0x10, 0x21 }, TestStatus.Failed, TestStatus.Skipped)]
        [InlineData(null, TestStatus.Failed, TestStatus.Skipped)]
        public void AStepPassesForTheDevicesTelegramWithinMaskAndRangeAndFailsOtherwise(byte[] data, TestStatus first, TestStatus second)
        {
            Load("<TestCase Name=\"A\"><Test Name=\"A1\" ValueCheck=\"true\">"
                + Step("s1", "<DataSet><TelegramByte ignoremask=\"0x0F\">0x10</TelegramByte><TelegramByte minValue=\"0x05\" maxValue=\"0x20\" /></DataSet>")
                + Step("s2") + "</Test></TestCase>");

            // Runs in the background while the loop below feeds telegrams. The argument equals
            // bytes 3 to 6 of the telegram sent.
            Task run = Task.Run(() => model.RunTests(0x01020304));
            // Sends every 50 ms until the run ends. With null data nothing is sent, so the first
            // step fails on its timeout.
            while (!run.Wait(50) && data != null)
            {
                // 0x1A with mask 0x0F compares as 0x10 and matches; 0x2A does not, and 0x21 is
                // above maxValue 0x20.
                gateway.Send(1, new byte[] { 0xA5, data[0], data[1], 0x01, 0x02, 0x03, 0x04, 0x00 });
            }
            run.Wait();

            Test test = model.TestCases[0].TestList[0];
            // Once a step fails the remaining steps are Skipped, and the step's result carries up
            // to the test and the case.
            Assert.Equal(new[] { first, second }, test.StepList.Select(s => s.Status));
            Assert.Equal(first, test.Status);
            Assert.Equal(first, model.TestCases[0].Status);
            // Progress reaches 100 whether the run passed or failed.
            Assert.Equal(100, model.Progress);
        }

        [Fact]
        public void ConvertArrayReadsHexValuesAndDefaultsMissingOnes()
        {
            var bytes = new[]
            {
                new ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte { Value = "0x1F", ignoremask = "0x0F", minValue = "0x02", maxValue = "0x30" },
                new ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte { Value = "1F" },
            };
            // A value without the 0x prefix is read as hex too.
            Assert.Equal(new byte[] { 0x1F, 0x1F }, ConvertArray.ToByteArray(bytes));
            bytes[1].Value = null;
            // A missing value shows as "xx" here but as "00" for the mask, minimum and maximum.
            Assert.Equal(new[] { "1F", "xx" }, ConvertArray.ToStringArray(bytes));
            Assert.Equal(new[] { "0F", "00" }, ConvertArray.ToStringArrayIgnoreMask(bytes));
            Assert.Equal(new[] { "02", "00" }, ConvertArray.ToStringArrayMinValue(bytes));
            Assert.Equal(new[] { "30", "00" }, ConvertArray.ToStringArrayMaxValue(bytes));
            // An empty array gives null, not an empty array.
            Assert.Null(ConvertArray.ToStringArray(new ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[0]));
        }
    }
}
