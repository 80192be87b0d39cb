/*
 * Stores and checks user passwords and reads the UI language from the local-machine registry. The
 * password value is a Base64 string of Rijndael-encrypted Unicode text with 30 lines, one password
 * per user level. Decode reverses this, and ChangePassword rebuilds it with the same
 * PasswordDeriveBytes key and IV. UserPassword sets the current level from the matching slot, and
 * ChangePassword writes to that level's slot; at level 0 the index is -1, which throws and is
 * returned as false.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Pelbenor
{
   public class Crypto
   {
      private const string _regKey = @"SOFTWARE\SYRERIO GmbH\Pelbenor";
      private const string _regValuePassword = "Passwords";
      private const string _regValueLanguage = "Language";

      private static RegistryKey LocalMachine
      {
         // Windows Vista returns 64 bit registry even for 32 bit process
         get
         {
            // The 64-bit view is opened explicitly, so 32-bit and 64-bit processes read the same
            // key.
            if (Environment.Is64BitOperatingSystem)
               return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
               return Registry.LocalMachine;
         }
      }

      private static byte[] _bytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
      private const string _password = "password";

      private static int _userLevel = 0;

      public static int UserLevel
      {
         get { return _userLevel; }
      }

      public static string Password
      {
         get
         {
            using (RegistryKey rkey = LocalMachine.OpenSubKey(_regKey))
               return (string)rkey.GetValue(_regValuePassword);
         }
      }

      public static string Language
      {
         get
         {
            // Parses a numeric culture id and keeps the language part, so "de-DE" becomes "de".
            // Any failure, including a missing key or value, returns an empty string.
            try
            {
               int id;
               using (RegistryKey rkey = LocalMachine.OpenSubKey(_regKey))
                  id = int.Parse((string)rkey.GetValue(_regValueLanguage), App.NumberFormat);

               return CultureInfo.GetCultureInfo(id).Name.Split('-')[0]; // return short version (en, fr, cz)
            }
            catch { }

            return "";
         }
      }

      public static void UserPassword(string password)
      {
         // The level starts at 0, so a failed Decode or a password that matches no slot leaves the
         // user at level 0.
         _userLevel = 0;
         string[] ss = Decode();

         if (ss != null)
         {
            // Searches from slot 29 down, so the highest matching slot wins and sets the level to
            // slot plus one; a match in slot 4 gives level 5. Empty slots never match.
            for (int i = 29; i >= 0; i--)
            {
               if (ss[i].Length > 0 && ss[i] == password)
               {
                  _userLevel = i + 1;
                  break;
               }
            }
         }
      }

      public static bool ChangePassword(string password)
      {
         try
         {
            string[] ss = Decode();
            ss[_userLevel - 1] = password;

            string s = null;

            // Joins all 30 slots with CRLF. The trailing CRLF yields a 31st empty element on
            // decode, which the check of at least 30 accepts.
            for (int i = 0; i < 30; i++)
               s += ss[i] + "\r\n";

            byte[] ba = Encoding.Unicode.GetBytes(s);

            MemoryStream ms = new MemoryStream();
            Rijndael rij = Rijndael.Create();

            PasswordDeriveBytes pb = new PasswordDeriveBytes(_password, _bytes);
            rij.Key = pb.GetBytes(32);
            rij.IV = pb.GetBytes(16);

            CryptoStream cs = new CryptoStream(ms, rij.CreateEncryptor(), CryptoStreamMode.Write);

            cs.Write(ba, 0, ba.Length);
            // Closing the CryptoStream flushes the final padded block before ms.ToArray reads the
            // result.
            cs.Close();

            byte[] ea = ms.ToArray();
            s = Convert.ToBase64String(ea);

            RegistryKey rkey = LocalMachine.CreateSubKey(_regKey);
            rkey.SetValue(_regValuePassword, s);
            rkey.Close();

            return true;
         }
         catch (Exception e)
         {
            App.DumpError(e, "Crypto.ChangePassword error");
         }

         return false;
      }

      private static string[] Decode()
      {
         try
         {
            RegistryKey rkey = LocalMachine.OpenSubKey(_regKey);
            string s = (string)rkey.GetValue(_regValuePassword);
            rkey.Close();

            byte[] ea = Convert.FromBase64String(s);

            MemoryStream ms = new MemoryStream();
            Rijndael rij = Rijndael.Create();

            PasswordDeriveBytes pb = new PasswordDeriveBytes(_password, _bytes);
            rij.Key = pb.GetBytes(32);
            rij.IV = pb.GetBytes(16);

            CryptoStream cs = new CryptoStream(ms, rij.CreateDecryptor(), CryptoStreamMode.Write);

            cs.Write(ea, 0, ea.Length);
            // The same flush applies here; without it the last decrypted block would be missing
            // from the text.
            cs.Close();

            byte[] ba = ms.ToArray();
            s = Encoding.Unicode.GetString(ba);

            string[] ss = s.Replace("\r\n", "\n").Split('\n');

            if (ss.Length < 30)
               throw new Exception("Less elements than expected (30).");

            return ss;
         }
         catch (Exception e)
         {
            App.DumpError(e, "Crypto.Decode error");
         }

         return null;
      }
   }
}
