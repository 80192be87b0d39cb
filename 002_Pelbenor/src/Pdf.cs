/*
 * Builds an A4 calibration report as a PDF in the profile folder and then opens it with the
 * system's default handler. Calibration creates the document and calls CreateFonts to fill the
 * three shared static fonts. It then writes a logo, a title, the device name, a timestamp and a
 * table of per-channel calibration, blank and base calibration factors from the current device
 * config. When items are passed it also adds the info text, a rendered graph image and a table of
 * the item rows. After the document and its stream are closed, ShowPdf launches the finished file.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Pelbenor;
using Font = iTextSharp.text.Font;

namespace Pelbenor
{
    public class Pdf
    {
        /// <summary>
        /// Combined with the profile path, this gives one fixed file, which FileMode.Create
        /// overwrites on every run.
        /// </summary>
        const string CalibrationReport = "calibration.pdf";

        /// <summary>
        /// Set by CreateFonts on each Calibration call; they stay null until then, so no text may
        /// be added before that call.
        /// </summary>
        static Font _font10, _font8i, _font18;

        /// <summary>
        /// graph and info are only read when items is not null, and graph must then be non-null.
        /// items[0] sets the column count of the second table, and the fixed widths there list
        /// eight columns.
        /// </summary>
        public static void Calibration(string[][] items = null, XGraph graph = null, string info = null)
        {
            string file = Path.Combine(Profile.Instance.FullPath, CalibrationReport);
            Document document = new Document(PageSize.A4);
            FileStream stream;
            // Any exception while creating the file or attaching the writer shows a message and
            // returns before anything is written.
            try
            {
                stream = new FileStream(file, FileMode.Create);
                PdfWriter.GetInstance(document, stream);
            }
            catch
            {
                FormMessage.Show(Msg.Pdf.Open, MessageBoxButtons.OK);
                return;
            }

            // The writer must already be attached and the document opened before the first Add.
            document.Open();

            CreateFonts();

            string logo = Devices.Current.GetConfig().PDFLogo;
            // Without a configured logo path, an embedded JPEG scaled to 30% is used; a configured
            // logo is loaded from its path and added unscaled.
            if (String.IsNullOrWhiteSpace(logo))
            {
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(Res.GetStream("Images.Syrerio.jpg"));
                img.ScalePercent(30.0f);
                img.Alignment = iTextSharp.text.Element.ALIGN_RIGHT;
                document.Add(img);
            }
            else
            {
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(logo);
                img.Alignment = iTextSharp.text.Element.ALIGN_RIGHT;
                document.Add(img);
            }
            Paragraph pr = new Paragraph();
            pr.Font = _font18;
            pr.Alignment = iTextSharp.text.Element.ALIGN_CENTER;
            pr.Add(new Chunk(Msg.Child.Calibrate.Pdf.Caption + "\n\n"));
            document.Add(pr);
            pr = new Paragraph();
            pr.Font = _font10;
            pr.Add(new Chunk(Msg.Child.Calibrate.Pdf.Application + " " + Devices.Current.GetConfig().Name));
            document.Add(pr);
            pr = new Paragraph();
            pr.Font = _font10;
            pr.Add(new Chunk(DateTime.Now.ToString("dd.MM.yyyy HH:mm")));
            document.Add(pr);

            // One label column plus one column per channel. Cells fill the table row by row, so
            // each row must add exactly Count + 1 cells: with 4 channels, 5 columns, and the
            // header is an empty corner cell plus 4 names.
            PdfPTable table = new PdfPTable(Channel.Instance.Count + 1);
            table.WidthPercentage = 100;
            // hlavicka
            PdfPCell tc = new PdfPCell();
            tc.Border = 0;
            // The corner cell draws only right and bottom rules, which continue the divider lines
            // under the header and beside the labels.
            tc.BorderWidthRight = tc.BorderWidthBottom = 0.1f;
            table.AddCell(tc);
            for (int chan = 0; chan < Channel.Instance.Count; chan++)
            {
                // Shows the name with a 1-based number, so channel index 0 named "A" appears as "A
                // (1)".
                tc = new PdfPCell(new Phrase(String.Format("{0} ({1})", Channel.Instance.ChannelName(chan), chan + 1), _font8i));
                tc.Border = 0;
                tc.BorderWidthBottom = 0.1f;
                tc.PaddingBottom = 5;
                tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                table.AddCell(tc);
            }
            // calibration
            tc = new PdfPCell(new Phrase(Msg.Child.Calibrate.Pdf.Calibration, _font8i));
            tc.Border = 0;
            tc.BorderWidthRight = 0.1f;
            tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
            table.AddCell(tc);
            for (int chan = 0; chan < Channel.Instance.Count; chan++)
            {
                // Each factor is formatted with the device's PDF format string and the
                // application's number format, so all three rows share one style.
                tc = new PdfPCell(new Phrase(Devices.Current.GetConfig().Factors[chan].Calibration.ToString(Devices.Current.GetConfig().FormatPDFValue, App.NumberFormat), _font10));
                tc.Border = 0;
                tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                table.AddCell(tc);
            }
            // blank
            tc = new PdfPCell(new Phrase(Msg.Child.Calibrate.Pdf.Blank, _font8i));
            tc.Border = 0;
            tc.BorderWidthRight = 0.1f;
            tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
            table.AddCell(tc);
            for (int chan = 0; chan < Channel.Instance.Count; chan++)
            {
                tc = new PdfPCell(new Phrase(Devices.Current.GetConfig().Factors[chan].Blank.ToString(Devices.Current.GetConfig().FormatPDFValue, App.NumberFormat), _font10));
                tc.Border = 0;
                tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                table.AddCell(tc);
            }
            // base calibration
            tc = new PdfPCell(new Phrase(Msg.Child.Calibrate.Pdf.BaseCalibration, _font8i));
            tc.Border = 0;
            tc.BorderWidthRight = 0.1f;
            tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
            table.AddCell(tc);
            for (int chan = 0; chan < Channel.Instance.Count; chan++)
            {
                tc = new PdfPCell(new Phrase(Devices.Current.GetConfig().Factors[chan].BaseCalibration.ToString(Devices.Current.GetConfig().FormatPDFValue, App.NumberFormat), _font10));
                tc.Border = 0;
                tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                table.AddCell(tc);
            }

            document.Add(table);

            if (items != null)
            {
                pr = new Paragraph();
                pr.Font = _font10;
                pr.Add(new Chunk("\n" + info + "\n"));
                document.Add(pr);

                // The graph is drawn at three times the size and scaled back by 100/3 percent. For
                // a 500 pt wide printable area the bitmap is 1500 px wide but shown 500 pt wide,
                // filling the width and a third of the printable height with finer detail.
                float koef = 3;
                float width = (PageSize.A4.Width - document.LeftMargin - document.RightMargin) * koef;
                float height = (PageSize.A4.Height - document.TopMargin - document.BottomMargin) / 3 * koef;
                MemoryStream png = new MemoryStream();
                graph.GetImage((int)width, (int)height, koef).Save(png, System.Drawing.Imaging.ImageFormat.Png);
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(png.ToArray());
                img.ScalePercent(100.0f / koef);
                document.Add(img);

                document.Add(new Paragraph("\n", _font10));
                // The column count comes from the first row, so every row is expected to have the
                // same length.
                table = new PdfPTable(items[0].Length);
                table.SetWidths(new float[] { 2, 2, 1, 1, 1, 2, 1, 1 });
                table.WidthPercentage = 100;
                for (int row = 0; row < items.Length; row++)
                {
                    for (int col = 0; col < items[row].Length; col++)
                        if (row == 0)
                        {
                            // Row 0 is the header: italic, with a bottom rule and extra padding.
                            tc = new PdfPCell(new Phrase(items[row][col], _font8i));
                            tc.Border = 0;
                            tc.BorderWidthBottom = 0.1f;
                            tc.PaddingBottom = 5;
                            // The first two columns stay left-aligned; from the third column on,
                            // cells are right-aligned.
                            if (col > 1) tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                            table.AddCell(tc);
                        }
                        else
                        {
                            tc = new PdfPCell(new Phrase(items[row][col], _font10));
                            tc.Border = 0;
                            if (col > 1) tc.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                            table.AddCell(tc);
                        }
                }
                document.Add(table);
            }

            // Close writes out the finished PDF; no content can be added after this.
            document.Close();
            // iTextSharp.LGPLv2.Core leaves the stream open, so the next PDF could not replace the file.
            stream.Close();

            // Launched only after the stream is closed, so the viewer reads a complete file.
            ShowPdf(file);
        }

        /// <summary>
        /// Looks for arialuni.ttf in the system fonts folder, then l_10646.ttf, and loads the first
        /// one found with Identity-H encoding. If neither exists it falls back to built-in Times
        /// Roman with CP1250. The three fonts differ only in size and the italic style.
        /// </summary>
        private static void CreateFonts()
        {
            BaseFont baseFont;
            string filew = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arialuni.ttf");
            if (File.Exists(filew))
                baseFont = BaseFont.CreateFont(filew, "Identity-H", true);
            else
            {
                filew = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "l_10646.ttf");
                if (File.Exists(filew))
                    baseFont = BaseFont.CreateFont(filew, "Identity-H", true);
                else
                    baseFont = BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.CP1250, true);
            }
            _font10 = new Font(baseFont, 10);
            _font8i = new Font(baseFont, 8, Font.ITALIC);
            _font18 = new Font(baseFont, 18);
        }

        /// <summary>
        /// Opens the file through its shell file association. Only a Win32Exception is caught and
        /// reported together with the path; any other exception reaches the caller.
        /// </summary>
        private static void ShowPdf(string file)
        {
            try
            {
                System.Diagnostics.Process.Start(file);
            }
            catch (Win32Exception)
            {
                FormMessage.Show(Msg.Pdf.Show + "\n\n" + file, MessageBoxButtons.OK);
            }
        }

    }
}
