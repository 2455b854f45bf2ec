/*
 * Builds a PDF certification report from test case results after the user picks a save location.
 * GeneratePDF drives the flow: SaveFileConfig shows the dialog and returns the chosen name parts,
 * and a numbered suffix avoids reusing an existing file name. Then a logo, a version line, the
 * user table, the results table and the signature table are written in that order. User and device
 * details come from static properties on other presentation models, so those must be filled before
 * export.
 */
using MileBex.Modules.CertificationTool.SimpleView;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using System;
using System.IO;

namespace MileBex.Modules.CertificationTool
{
    public class ExportReport
    {
        public ExportReport()
        {
        }

        /// <summary>
        /// Adds a blank-line paragraph before the element so consecutive tables and titles are
        /// visually separated.
        /// </summary>
        public static void AddAsParagraph(Document doc, IElement element)
        {
            doc.Add(new Paragraph("\n"));
            doc.Add(element);
        }

        /// <summary>
        /// Does nothing when the dialog is cancelled; otherwise the document is opened before any
        /// Add and closed at the end, which writes the file.
        /// </summary>
        public static void GeneratePDF(TestCaseStruct[] testCases, bool securityMode)
        {
            SaveFileDialog saveFileDialog;
            int count;
            string fileNameOnly;
            bool userPressedOkay;
            string extension;
            string path;

            SaveFileConfig(out saveFileDialog, out count, out fileNameOnly, out userPressedOkay, out extension, out path);

            if (userPressedOkay)
            {

                while (File.Exists(saveFileDialog.FileName))
                {
                    // Appends an increasing number until the name is free; e.g. if
                    // C:\Out\Report.pdf and Report(1).pdf exist, count goes 1 then 2 and the file
                    // becomes C:\Out\Report(2).pdf.
                    saveFileDialog.FileName = string.Format("{0}{1}{2}({3}){4}", path, "\\", fileNameOnly, count++, extension);
                }

                // Letter page with margins in points: 10 left, 10 right, 42 top and 35 bottom.
                Document doc = new Document(PageSize.Letter, 10, 10, 42, 35);
                PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(saveFileDialog.FileName, FileMode.OpenOrCreate));
                doc.Open();

                Image image = HeaderLogo();
                doc.Add(image);

                Font FuenteNormal = FontFactory.GetFont("Helvetica", 8);

                Paragraph version = new Paragraph("Version 1.2.0.1", FuenteNormal);
                // Alignment 2 is right-aligned, with 20 points kept from the right edge.
                version.Alignment = 2;
                version.IndentationRight = 20f;
                doc.Add(version);


                PdfPTable userTable = UserTable(testCases);
                // The results header uses the chosen file name without its extension or any added
                // number suffix.
                PdfPTable resultTable = CallTableResult(testCases, fileNameOnly, securityMode);
                PdfPTable signatureTable = SignatureTable();

                // The order here is the order in the PDF, each table preceded by a blank line.
                AddAsParagraph(doc, userTable);
                AddAsParagraph(doc, resultTable);
                AddAsParagraph(doc, signatureTable);

                doc.AddAuthor("Certification Tool");
                doc.Close();
            }
        }

        private static Image HeaderLogo()
        {
            Image image = Image.GetInstance(Properties.Resources.RenleZoLogo);
            image.Alignment = Image.MIDDLE_ALIGN | Image.TEXTWRAP;
            return image;
        }

        /// <summary>
        /// All outputs are set whether or not the user confirms; the caller only uses the name
        /// parts after a confirm.
        /// </summary>
        private static void SaveFileConfig(out SaveFileDialog saveFileDialog,
                                    out int count,
                                    out string fileNameOnly,
                                    out bool userPressedOkay,
                                    out string extension,
                                    out string path)
        {
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PDF file (*.pdf)|*.pdf";
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            // The suggested name is the presentation model's current FileName stripped of its
            // extension, so DefaultExt supplies .pdf.
            string nameFile = CertificationPresentationModel.FileName;
            nameFile = Path.GetFileNameWithoutExtension(nameFile);
            saveFileDialog.FileName = nameFile;

            saveFileDialog.DefaultExt = ".pdf";

            // Numbering for a duplicate file name starts at 1.
            count = 1;


            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            userPressedOkay = saveFileDialog.ShowDialog() == true;
            // These are read after the dialog closes, so they reflect the name and path the user
            // chose.
            fileNameOnly = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
            extension = Path.GetExtension(saveFileDialog.FileName);
            path = Path.GetDirectoryName(saveFileDialog.FileName);
        }

        /// <summary>
        /// Writes a centred red italic Times-Roman title, preceded by one blank line from
        /// AddAsParagraph and followed by two more.
        /// </summary>
        private static void TitleOfPDF(Document doc)
        {
            BaseFont normalFont = BaseFont.CreateFont("Times-Roman", BaseFont.CP1252, false);
            Font titleFont = new Font(normalFont, 12, Font.ITALIC, BaseColor.Red);
            Paragraph title = new Paragraph("This is The summary of The Test ", titleFont);
            title.Alignment = 1;
            AddAsParagraph(doc, title);
            doc.Add(new Paragraph("\n"));
            doc.Add(new Paragraph("\n"));
        }

        /// <summary>
        /// Builds a two-column label and value table from static tester details on
        /// TestDetailsPresentationModel, the selected node ID and the current time.
        /// </summary>
        private static PdfPTable UserTable(TestCaseStruct[] testStatus)
        {
            PdfPTable tableHeader = new PdfPTable(2);//las columnas de la tabla usuario
            PdfPCell celUser = new PdfPCell(new Phrase("User Information \n "));
            tableHeader.TotalWidth = 270f;

            // Relative widths 1:2 split the 270-point total into 90 for labels and 180 for values.
            float[] widths = new float[] { 1f, 2f };
            tableHeader.SetWidths(widths);

            celUser.Colspan = 10;
            celUser.HorizontalAlignment = 1; //0=Left, 1=Centre, 2=Right
            tableHeader.AddCell(celUser);

            tableHeader.AddCell("User Name \n ");
            tableHeader.AddCell(TestDetailsPresentationModel.User.NameoftheTester);

            tableHeader.AddCell("Email\n ");
            tableHeader.AddCell(TestDetailsPresentationModel.User.Email);

            tableHeader.AddCell("Company Name\n ");
            tableHeader.AddCell(TestDetailsPresentationModel.User.CompanyName);

            tableHeader.AddCell("Device Name \n ");
            tableHeader.AddCell(TestDetailsPresentationModel.User.DeviceName);

            tableHeader.AddCell("Device ID \n  ");
            // X8 gives eight uppercase hex digits padded with zeros, e.g. an ID of 0x1A2B prints
            // as 00001A2B.
            tableHeader.AddCell(SelectDevicePresentationModel.Node.ID.ToString("X8"));

            tableHeader.AddCell("Device Version \n ");
            tableHeader.AddCell(TestDetailsPresentationModel.User.DeviceVersion);

            tableHeader.AddCell("Test Date \n ");
            // Formatted with the current culture, so the date layout follows the machine settings.
            tableHeader.AddCell(DateTime.Now.ToString());

            tableHeader.AddCell("Data Direction \n ");
            tableHeader.AddCell(CertificationPresentationModel.DataMode);

            return tableHeader;
        }

        /// <summary>
        /// Starts from the header rows built by TableStyle, then adds one row per test case: the
        /// case name, a nested table of its tests, and the overall status.
        /// </summary>
        private static PdfPTable CallTableResult(TestCaseStruct[] testCases, string fileNameOnly, bool securityMode)
        {
            PdfPTable table = TableStyle(testCases, fileNameOnly, securityMode);
            foreach (TestCaseStruct testCase in testCases)
            {
                table.AddCell(testCase.Name);
                TableTest(table, testCase);
                table.AddCell(testCase.Status.ToString());
            }
            return table;
        }

        private static PdfPTable TableStyle(TestCaseStruct[] testCases, string fileNameOnly, bool securityMode)
        {
            PdfPTable table = new PdfPTable(3);
            // The header text is the file name plus a suffix when security mode is on, e.g. Report
            // (Enhanced Security).
            PdfPCell celHeader = new PdfPCell(new Phrase(fileNameOnly.ToString() + (securityMode ? " (Enhanced Security)" : "") +"\n "));
            table.TotalWidth = 270f;

            // Relative widths 2:6:2 split 270 points into 54, 162 and 54, giving the nested test
            // tables the most room.
            float[] widths = new float[] { 2f, 6f, 2f };//el tamaño de la tabla de los resultados x,x,x
            table.SetWidths(widths);

            // The header spans all three columns, whatever the number of test cases.
            celHeader.Colspan = 3;
            celHeader.HorizontalAlignment = 1; // 0=Left, 1=Centre, 2=Right
            table.AddCell(celHeader);
            table.AddCell("Test Case");

            // A nested two-column table labels the middle column, matching the nested tables that
            // TableTest adds for each case.
            PdfPTable tableEmbeTest = new PdfPTable(2); //el tamaño de la tabla de los test x,x
            tableEmbeTest.AddCell("Test");
            tableEmbeTest.AddCell("Result");
            table.AddCell(tableEmbeTest);
            table.AddCell("Result");
            return table;

        }

        /// <summary>
        /// Lists each test's name and status in a two-column table and adds it as one cell in the
        /// middle column, keeping each row at three cells; an empty TestList still adds that one
        /// cell.
        /// </summary>
        private static void TableTest(PdfPTable table, TestCaseStruct testCase)
        {
            PdfPTable tableTests = new PdfPTable(2); // el tamaño de la tabla de los test x,x

            foreach (Test test in testCase.TestList)
            {
                tableTests.AddCell(test.Name);
                tableTests.AddCell(test.Status.ToString());
            }
            table.AddCell(tableTests);
            tableTests = new PdfPTable(2);
        }

        /// <summary>
        /// A one-column table with a single labelled cell left for a handwritten signature.
        /// </summary>
        private static PdfPTable SignatureTable()
        {
            PdfPTable signaturelTab = new PdfPTable(1);
            signaturelTab.TotalWidth = 400f;
            // LockedWidth makes the 400-point TotalWidth the actual width; the other tables set
            // TotalWidth without locking it.
            signaturelTab.LockedWidth = true;
            signaturelTab.AddCell("Signature: \n ");
            return signaturelTab;
        }
    }
}
