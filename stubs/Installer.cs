// Stands in for: the product installer's password and language entry, i.e. the registry values
// that 002_Pelbenor/src/Crypto.cs reads (HKLM\SOFTWARE\SYRERIO GmbH\Pelbenor).
//
// Writes "Passwords" in the data format of Crypto.ChangePassword: 30 lines, each followed by
// CRLF, UTF-16LE, Rijndael-encrypted with the key and IV that Crypto derives, then Base64.
// Line i holds the password of Crypto level i; PopupPassword maps levels 10, 20 and 30 to user
// levels 6, 12 and 13, and only those three are set here (the others stay empty; a run
// without any --levelNN leaves Passwords as it is). "Language" is a decimal LCID.
// Under Mono, LocalMachine is a file-backed store: see README.md for where it lives.
//
// Build: mcs -out:stubs/Installer.exe stubs/Installer.cs
// Use:   mono stubs/Installer.exe [--level10 PW] [--level20 PW] [--level30 PW] [--language LCID]
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

static class Installer
{
   const string Key = @"SOFTWARE\SYRERIO GmbH\Pelbenor";

   static int Main(string[] args)
   {
      var lines = new string[30];
      for (int i = 0; i < 30; i++) lines[i] = "";
      string language = null;
      bool passwords = false;
      for (int i = 0; i + 1 < args.Length; i += 2)
      {
         switch (args[i])
         {
            case "--level10": lines[9] = args[i + 1]; passwords = true; break;
            case "--level20": lines[19] = args[i + 1]; passwords = true; break;
            case "--level30": lines[29] = args[i + 1]; passwords = true; break;
            case "--language": language = int.Parse(args[i + 1]).ToString(); break;
            default: return Usage();
         }
      }
      if (args.Length == 0 || args.Length % 2 != 0) return Usage();

      var text = new StringBuilder();
      foreach (var line in lines) text.Append(line).Append("\r\n");
      byte[] plain = Encoding.Unicode.GetBytes(text.ToString());

      var rij = Rijndael.Create();
      var derive = new PasswordDeriveBytes("password", new byte[8]);
      rij.Key = derive.GetBytes(32);
      rij.IV = derive.GetBytes(16);
      var ms = new MemoryStream();
      using (var cs = new CryptoStream(ms, rij.CreateEncryptor(), CryptoStreamMode.Write))
         cs.Write(plain, 0, plain.Length);

      var hive = Environment.Is64BitOperatingSystem
         ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
         : Registry.LocalMachine;
      using (var key = hive.CreateSubKey(Key))
      {
         if (passwords) key.SetValue("Passwords", Convert.ToBase64String(ms.ToArray()));
         if (language != null) key.SetValue("Language", language);
      }
      Console.WriteLine("HKLM\\" + Key + ":" + (passwords ? " Passwords" : "") + (language != null ? " Language=" + language : ""));
      return 0;
   }

   static int Usage()
   {
      Console.Error.WriteLine("usage: mono Installer.exe [--level10 PW] [--level20 PW] [--level30 PW] [--language LCID]");
      return 2;
   }
}
