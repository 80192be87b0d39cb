/*
 * Checks three static services of the program: an error line lands in the day's error file; a
 * language file rewrites message strings and the texts of registered form controls until the
 * locale is cleared; and an encrypted password list in the machine registry sets the user level
 * that a password grants.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Pelbenor;
using Xunit;

// The program keeps its state in statics (profile, device, user level, language): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
	[Fact]
	public void DumpErrorWritesItsLineIntoErrors()
	{
		Directory.CreateDirectory(App.PathErrors);
		string text = "probe error " + Guid.NewGuid();
		App.DumpError(null, text);

		// One error file per version and local day, named version.yyyyMMdd.ERR.
		string file = Path.Combine(App.PathErrors, App.Version + "." + DateTime.Now.ToString("yyyyMMdd") + ".ERR");
		Assert.Contains(text, File.ReadAllText(file));
	}

	[Fact]
	public void LanguageFileChangesMessagesAndFormTexts()
	{
		Directory.CreateDirectory(App.PathLng);
		// A key is either a message's full path or form name dot control name; the line starting
		// with # is skipped.
		File.WriteAllLines(Path.Combine(App.PathLng, "xx.txt"), new[] {
			"# test", "Pelbenor.Msg.Units.Second=sec", "FormProbe.labelProbe=Translated" });

		Form form = new Form { Name = "FormProbe" };
		Label label = new Label { Name = "labelProbe", Text = "Original" };
		form.Controls.Add(label);
		// Only registered forms follow a locale change, so the form is unregistered in finally to
		// keep it out of the shared registry.
		Lng.ParentAdd(form, null);
		try
		{
			Lng.Locale = "xx";
			Assert.Equal("sec", Msg.Units.Second);
			Assert.Equal("Translated", label.Text);

			// The empty locale brings back the built-in texts: the message default and the label's
			// own text.
			Lng.Locale = "";
			Assert.Equal("s", Msg.Units.Second);
			Assert.Equal("Original", label.Text);
		}
		finally
		{
			Lng.ParentDelete(form);
			Lng.Locale = "";
		}
	}

	/// <summary>Writes the Passwords value as the installer does: 30 lines, level 10 and 20 set.</summary>
	static void InstallPasswords(string level10, string level20)
	{
		// Line index 9 holds the level 10 password and index 19 the level 20 one; the other lines
		// are set to empty so that Join writes blank lines.
		string[] lines = new string[30];
		for (int i = 0; i < 30; i++) lines[i] = "";
		lines[9] = level10;
		lines[19] = level20;
		// UTF-16 text, with CRLF after every line including the last.
		byte[] text = Encoding.Unicode.GetBytes(string.Join("\r\n", lines) + "\r\n");

		Rijndael rij = Rijndael.Create();
		PasswordDeriveBytes key = new PasswordDeriveBytes("password", new byte[8]);
		// Key and IV come from one derive object in turn, so the IV is the 16 bytes after the key;
		// swapping these calls changes both.
		rij.Key = key.GetBytes(32);
		rij.IV = key.GetBytes(16);
		MemoryStream ms = new MemoryStream();
		using (CryptoStream cs = new CryptoStream(ms, rij.CreateEncryptor(), CryptoStreamMode.Write))
			cs.Write(text, 0, text.Length);

		// On a 64-bit system the 64-bit view is opened explicitly, so the value goes there and not
		// to the redirected 32-bit one.
		RegistryKey hive = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) : Registry.LocalMachine;
		using (RegistryKey rkey = hive.CreateSubKey(@"SOFTWARE\SYRERIO GmbH\Pelbenor"))
			rkey.SetValue("Passwords", Convert.ToBase64String(ms.ToArray()));
	}

	[Fact]
	public void WrongPasswordAfterRightOneGrantsNoLevel()
	{
		InstallPasswords("service", "admin");

		Crypto.UserPassword("admin");
		Assert.Equal(20, Crypto.UserLevel);
		// A wrong password must reset the level to 0, not leave the 20 granted before.
		Crypto.UserPassword("wrong");
		Assert.Equal(0, Crypto.UserLevel);
	}
}
