/*
 * Sends report data to outside editors. Plain text goes to a Unicode file opened in Notepad, or
 * into a new Word or OpenOffice Writer document. Tables of cells go into a new Excel or OpenOffice
 * Calc sheet. The office paths bind late through COM ProgIDs and reflection InvokeMember, so a
 * missing product only shows up at run time. Each method catches its own exceptions and hands them
 * to App.DumpError instead of throwing to the caller.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Pelbenor
{
	public class Export
	{
		public static void Notepad(string text)
		{
			try
			{
				// The file sits in the profile folder, and FileMode.Create truncates it, so each
				// export replaces the one before.
				string file=Path.Combine(Profile.Instance.FullPath,"notepad.txt");
				using(FileStream fileStream=new FileStream(file,FileMode.Create,FileAccess.Write))
				{
					// The UTF-16 little-endian byte order mark is written first so Notepad reads
					// the Unicode bytes that follow with the right encoding.
					byte[] bom=System.Text.Encoding.Unicode.GetPreamble();
					fileStream.Write(bom,0,bom.Length);
					byte[] results=System.Text.Encoding.Unicode.GetBytes(text);
					fileStream.Write(results,0,results.Length);
				}
				System.Diagnostics.Process.Start("notepad.exe",file);
			}
			catch(Exception ex)
			{
				App.DumpError(ex,"Export.Notepad");
			}
		}
		public static void MicrosoftOfficeWord(string text)
		{
			try
			{
				// Returns null when the ProgID is not registered; this check turns that into an
				// exception for the catch block.
				Type verApplication=Type.GetTypeFromProgID("Word.Application");
				if(verApplication==null)
					throw new Exception("Word is not installed (Word.Application is not found)");
				object objApplication=Activator.CreateInstance(verApplication);
				object objDocuments=objApplication.GetType().InvokeMember("Documents",BindingFlags.GetProperty,null,objApplication,null);
				// Documents.Add takes four optional arguments, and Missing.Value leaves each at
				// Word's default.
				object[] dummy={Missing.Value,Missing.Value,Missing.Value,Missing.Value};
				object objDoc=objDocuments.GetType().InvokeMember("Add",BindingFlags.InvokeMethod,null,objDocuments,dummy);
				object start=0;
				object end=0;
				// The range 0 to 0 is the insertion point at the start of the empty new document.
				// Setting its Text makes the range span the inserted text, so the font settings
				// below apply to all of it.
				object objSelection=objDoc.GetType().InvokeMember("Range",BindingFlags.InvokeMethod,null,objDoc,new object[]{start,end});
				objSelection.GetType().InvokeMember("Text",BindingFlags.SetProperty,null,objSelection,new object[]{text});
				object objFont=objSelection.GetType().InvokeMember("Font",BindingFlags.GetProperty,null,objSelection,null);
				// A monospaced font keeps characters in the same columns as in the source text.
				objFont.GetType().InvokeMember("Name",BindingFlags.SetProperty,null,objFont,new object[]{"Courier"});

				objFont.GetType().InvokeMember("Size",BindingFlags.SetProperty,null,objFont,new object[]{8.0f});

				// Collapses to the end of the inserted text and selects that point, so the cursor
				// sits after the text once Word is shown.
				start=objSelection.GetType().InvokeMember("End",BindingFlags.GetProperty,null,objSelection,null);
				end=start;

				objSelection=objDoc.GetType().InvokeMember("Range",BindingFlags.InvokeMethod,null,objDoc,new object[]{start,end});
				objSelection.GetType().InvokeMember("Select",BindingFlags.InvokeMethod,null,objSelection,null);

				objApplication.GetType().InvokeMember("Visible",BindingFlags.SetProperty,null,objApplication,new object[]{true});

				Marshal.ReleaseComObject(objApplication);
			}
			catch(Exception ex)
			{
				App.DumpError(ex,"Export.MicrosoftOfficeWord");
			}
		}
		public static void MicrosoftOfficeExcel(object[][] obj, bool rotate)
		{
			// Saved so the finally block can restore the caller's culture whether or not the
			// export fails.
			CultureInfo defCI=Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture=new CultureInfo("en-US");
				Type verApplication=Type.GetTypeFromProgID("Excel.Application");
				if(verApplication==null)
					throw new Exception("Excel is not installed (Excel.Application is not found)");
				object objApplication=Activator.CreateInstance(verApplication);
				object objWorkbooks=objApplication.GetType().InvokeMember("Workbooks",BindingFlags.GetProperty,null,objApplication,null);
				object objBook=objWorkbooks.GetType().InvokeMember("Add",BindingFlags.InvokeMethod,null,objWorkbooks,null);
				object objSheet=objBook.GetType().InvokeMember("ActiveSheet",BindingFlags.GetProperty,null,objBook,null);
				// The input is jagged: null rows are skipped and rows may differ in length. Excel
				// cells are 1-based, so obj[0][2] goes to Cells(1,3), or to Cells(3,1) with
				// rotate, which turns rows into columns.
				if(obj!=null)
					for(int row=0;row<obj.Length;row++)
						if(obj[row]!=null)
							for(int column=0;column<obj[row].Length;column++)
								objSheet.GetType().InvokeMember("Cells",BindingFlags.SetProperty,null,objSheet,
									new object[] {rotate?column+1:row+1,rotate?row+1:column+1,obj[row][column]});

				// Excel is made visible only after every cell is written.
				verApplication.InvokeMember("Visible",BindingFlags.SetProperty,null,objApplication,new object[]{true});

				// Drops this process's reference to the application object while the workbook
				// stays open on screen.
				Marshal.ReleaseComObject(objApplication);
			}
			catch(Exception ex)
			{
				App.DumpError(ex,"Export.MicrosoftOfficeExcel");
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture=defCI;
			}

		}
		public static void OpenOfficeWord(string text)
		{
			try
			{
				// With the true argument, a missing ProgID throws here and the catch block logs
				// it.
				Type verServiceManager=Type.GetTypeFromProgID("com.sun.star.ServiceManager",true);
				if(verServiceManager==null)
					throw new Exception("Open Office is not installed (com.sun.star.ServiceManager is not found)");

				object objServiceManager=Activator.CreateInstance(verServiceManager);
				object objDesktop=objServiceManager.GetType().InvokeMember("createinstance",BindingFlags.InvokeMethod,null,objServiceManager,new object[]{"com.sun.star.frame.Desktop"});
				// The private:factory/swriter URL with the _blank frame opens a new empty Writer
				// document; the empty array passes no load properties.
				object objDocument=objDesktop.GetType().InvokeMember("loadComponentFromUrl",
					BindingFlags.InvokeMethod,null,objDesktop,new object[]{"private:factory/swriter",
						"_blank",
						0,
						new object[]{}});
				object objText=objDocument.GetType().InvokeMember("getText",BindingFlags.InvokeMethod,null,objDocument,new object[]{});
				// setString replaces the whole body text of the new document.
				objText.GetType().InvokeMember("setString",BindingFlags.InvokeMethod,null,objText,new object[]{text});
			}
			catch(Exception ex)
			{
				App.DumpError(ex,"Export.OpenOfficeWord");
			}
		}
		public static void OpenOfficeExcel(object[][] obj, bool rotate)
		{
			try
			{
				Type verServiceManager=Type.GetTypeFromProgID("com.sun.star.ServiceManager",true);
				if(verServiceManager==null)
					throw new Exception("Open Office is not installed (com.sun.star.ServiceManager is not found)");

				object objServiceManager=Activator.CreateInstance(verServiceManager);
				object objDesktop=objServiceManager.GetType().InvokeMember("createinstance",BindingFlags.InvokeMethod,null,objServiceManager,new object[]{"com.sun.star.frame.Desktop"});
				object objDocument=objDesktop.GetType().InvokeMember("loadComponentFromUrl",
					BindingFlags.InvokeMethod,null,objDesktop,new object[]{"private:factory/scalc",
						"_blank",
						0,
						new object[]{}});

				object objSheets=objDocument.GetType().InvokeMember("Sheets",BindingFlags.GetProperty,null,objDocument,null);
				object objSheet=objSheets.GetType().InvokeMember("getByIndex",BindingFlags.InvokeMethod,null,objSheets,new object[]{0});
				if(obj!=null)
					for(int row=0;row<obj.Length;row++)
						if(obj[row]!=null)
							for(int column=0;column<obj[row].Length;column++)
							{
								// getCellByPosition takes column then row, both 0-based. Without
								// rotate, obj[0][2] lands in column 2, row 0 (C1); with rotate it
								// lands in A3. Each value is written with setString, so it is
								// stored as text.
								object objCell=objSheet.GetType().InvokeMember("getCellByPosition",BindingFlags.InvokeMethod,null,objSheet,new object[]{rotate?row:column,rotate?column:row});
								objCell.GetType().InvokeMember("setString",BindingFlags.InvokeMethod,null,objCell,new object[]{obj[row][column]});
							}
			}
			catch(Exception ex)
			{
				App.DumpError(ex,"Export.OpenOfficeExcel");
			}
		}
	}
}
