using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class WindowTests
{
	/// <summary>
	/// Shows a window inside a host whose text box keeps the focus, so that no Hutton looks up its
	/// help text on opening.
	/// </summary>
	private static Form Host(Form window)
	{
		Form host = new Form();
		host.Controls.Add(new TextBox());
		window.TopLevel = false;
		host.Controls.Add(window);
		window.Show();
		host.Show();
		Application.DoEvents();
		return host;
	}

	/// <summary>
	/// Without the help file (none is part of the code) Help names the file and the window's topic
	/// in a message.
	/// </summary>
	[Fact]
	public void HelpNamesTheHelpFileAndTheTopicOfItsWindow()
	{
		FormLinearityEdit window = new FormLinearityEdit();
		using (Host(window))
		{
			string[] shown = ReportTests.Answer<FormMessage>(((Button)window.Controls.Find("huttonHelp", true)[0]).PerformClick,
				message => message.Controls.Find("xLabel", true)[0].Text);
			Assert.Equal(new[] { Path.Combine(App.PathBin, "Pelbenor.chm") + "\nFormLinearityEdit.htm" }, shown);
		}
	}

	/// <summary>
	/// The pages are rendered through the printer driver, so without an installed printer the
	/// preview stays empty and says why.
	/// </summary>
	[Fact]
	public void PreviewShowsTheDocumentPageByPage()
	{
		PrintDocument document = new PrintDocument();
		int page = 0;
		document.BeginPrint += (sender, e) => page = 0;
		document.PrintPage += (sender, e) =>
		{
			e.Graphics.DrawString("Page " + ++page, SystemFonts.DefaultFont, Brushes.Black, e.MarginBounds.Location);
			e.HasMorePages = page < 3;
		};
		FormPreview preview = new FormPreview();
		FormPreview.Assign(document, new ChildGraph.Properties());
		using (Host(preview))
		{
			Func<string, Control> find = name => preview.Controls.Find(name, true)[0];
			if (PrinterSettings.InstalledPrinters.Count == 0)
			{
				Assert.Equal("0 / 0", find("labelPage").Text);
				Assert.NotEqual("", find("statusBar").Text);
				return;
			}
			Assert.Equal("1 / 3", find("labelPage").Text);
			((Button)find("huttonPageLast")).PerformClick();
			Assert.Equal("3 / 3", find("labelPage").Text);
		}
	}
}
