/*
 * Reads an XML license file whose License root element holds a TripleDES-encrypted, Base64-encoded
 * record. It decrypts that record into four semicolon-separated fields and keeps them in static
 * state for HasExpired to test. XMLPath must be set first, because LicenseXML lazily loads that
 * file; DecriptLicense and LicenseEncripted clear the cached document so each call rereads the
 * file. HasExpired chains the steps: load, decrypt, then compare the date, the registry server
 * name and the application id. EncryptString is the inverse of DecryptString with the same fixed
 * key and IV, and HashPassword is a separate SHA-1 helper.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Data;

using System.Xml;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using AdvAlchemy;

namespace BelsaFen
{
    public class TalmenexLicense
    {
        /// <summary>
        /// Path read by the LicenseXML getter; it stays null until a caller assigns XMLPath, and
        /// until then loading fails and leaves LicenseXML null.
        /// </summary>
        protected static string _XmlPath;

        /// <summary>
        /// Shared hash instance; HashPassword replaces it with a new SHA-1 provider on every call,
        /// so it carries nothing from one call to the next.
        /// </summary>
        private static HashAlgorithm mHASH;
        /// <summary>
        /// Shared cipher instance assigned by EncryptString; DecryptString declares its own local
        /// variable of the same name instead of using this field.
        /// </summary>
        private static SymmetricAlgorithm mCSP;

        #region class XMLPath

        /// <summary>
        /// path of the license encripted file
        /// </summary>
        public static string XMLPath
        {
            get { return _XmlPath; }
            set { _XmlPath = value; }
        }
        #endregion

        #region class LicenseXML

        /// <summary>
        /// Gets the LicenseXML.
        /// </summary>
        /// <value>The LicenseXML.</value>
        protected static XmlDocument LicenseXML
        {
            get
            {
                // The document is cached after the first successful load. A null cache (at start,
                // after a failed load, or after a reset by DecriptLicense) triggers a fresh read
                // from XMLPath.
                if (_LicenseXML == null)
                {
                    try
                    {
                        //Create a new XmlDocument

                        _LicenseXML = new XmlDocument();
                        // With no resolver, external DTDs or entities referenced by the license
                        // file are not fetched during Load.
                        _LicenseXML.XmlResolver = null;
                        //Load the file.
                        _LicenseXML.Load(XMLPath);
                    }
                    catch (System.Exception e)
                    {
                        string s = e.Message;
                        // Any load or parse error leaves the cache null, so callers see null
                        // rather than an exception, and the next access tries to load again.
                        _LicenseXML = null;
                    }
                }
                return _LicenseXML;
            }
        }
        protected static XmlDocument _LicenseXML = null;
        #endregion

        #region class AlchemyApplication

        private static AdvAlchemy.Application _AlchemyApplication = null;
        /// <summary>
        /// Gets or sets the Alchemy application.
        /// </summary>
        /// <value>The Alchemy application.</value>
        public static AdvAlchemy.Application AlchemyApplication
        {
            get
            {
                return _AlchemyApplication;
            }
            set
            {
                _AlchemyApplication = value;
            }
        }
        #endregion

        /// <summary>
        /// Protected so this all-static class cannot be created directly, only through a derived
        /// type.
        /// </summary>
        protected TalmenexLicense() { }

        #region class _ServerName

        protected static string _ServerName = "";
        /// <summary>
        /// Gets the ServerName.
        /// </summary>
        /// <value>The ServerName.</value>
        public static string ServerName
        {
            get
            {
                return _ServerName;
            }
        }
        #endregion

        #region class _LicensedApp
        protected static string _LicensedApp = "";
        /// <summary>
        /// Gets the indication to what application the license is licensed for.
        /// </summary>
        /// <value>The _LicensedApp.</value>
        public static string LicensedApp
        {
            get
            {
                return _LicensedApp;
            }
        }
        #endregion

        #region class _LicensedClient
        protected static string _LicensedClient = "";
        /// <summary>
        /// Gets the _LicensedClient.
        /// </summary>
        /// <value>The _LicensedClient.</value>
        public static string LicensedClient
        {
            get
            {
                return _LicensedClient;
            }
        }


        #endregion

        #region class _LicenseDate
        /// <summary>
        /// The year-200 default lies before DateTime.Now, so until DecriptLicense has run, any
        /// expiry test on LicenseDate treats it as past.
        /// </summary>
        protected static DateTime _LicenseDate = new DateTime(200, 1, 1);
        /// <summary>
        /// Gets the _LicenseDate.
        /// </summary>
        /// <value>The _LicenseDate.</value>
        public static DateTime LicenseDate
        {
            get
            {
                return _LicenseDate;
            }
        }

        #endregion

        /// <summary>
        /// Decripts the license
        /// </summary>
        public static void DecriptLicense()
        {
            // Clearing the cache forces LicenseXML to reread the file, so changes on disk are
            // picked up. If that load fails, DocumentElement below throws NullReferenceException;
            // HasExpired tests for null before calling here.
            _LicenseXML = null;
            XmlNode node = null;


            XmlElement rootNode = LicenseXML.DocumentElement;
            // An absolute XPath, so it matches only when the document element itself is named
            // License; otherwise node is null and InnerText throws.
            node = rootNode.SelectSingleNode("/License");
            string includeSeparator = ";";
            // The decrypted text has the form date;server;apps;client, e.g. "D;SRV01;3,5;ClientA"
            // gives ServerName SRV01, LicensedApp "3,5" and LicensedClient ClientA. Fewer than
            // four fields throws IndexOutOfRangeException, and extra fields are ignored.
            string[] desencriptedString = DecryptString(node.InnerText).Split(includeSeparator.ToCharArray());
            string sDate = desencriptedString[0];
            _ServerName = desencriptedString[1];
            _LicensedApp = desencriptedString[2];
            _LicensedClient = desencriptedString[3];

            // The nl-NL culture reads the day before the month, so the stored string must use that
            // order. Text it cannot parse throws FormatException after the three fields above have
            // already been replaced.
            _LicenseDate = Convert.ToDateTime(sDate, new System.Globalization.CultureInfo("nl-NL"));
        }

        /// <summary>
        /// Encrypted license
        /// </summary>
        public static string LicenseEncripted
        {
            get
            {
                // Resets the cache like DecriptLicense, so the raw Base64 ciphertext is read fresh
                // from the file and returned without decrypting it.
                _LicenseXML = null;
                XmlNode node = null;


                XmlElement rootNode = LicenseXML.DocumentElement;
                node = rootNode.SelectSingleNode("/License");
                return node.InnerText;
            }

        }


        /// <summary>
        /// check if the license has expired
        /// </summary>
        /// <param name="type">type of license you want to check</param>
        /// <returns></returns>
        public static bool HasExpired(ApplicationID type)
        {
            // Null means the file at XMLPath could not be loaded or parsed, which counts as
            // expired.
            if (LicenseXML == null)
                return true;

            // Reloads the file and refreshes LicenseDate, ServerName, LicensedApp and
            // LicensedClient before the tests below read them.
            DecriptLicense();

            // A strict comparison with the current local time, including the time of day. A
            // LicenseDate parsed without a time is midnight, so the license counts as expired from
            // that midnight onward.
            if (LicenseDate < System.DateTime.Now)
            {
                // license expired
                return true;
            }

            // registry key for Alchemy
            Microsoft.Win32.RegistryKey rootKey =
                Microsoft.Win32.Registry.LocalMachine;
            // Opens the subkey read-only under HKLM. If the subkey or its HomeServer value is
            // missing, the null result makes the next line throw NullReferenceException.
            Microsoft.Win32.RegistryKey alKey =
                rootKey.OpenSubKey(@"SOFTWARE\Information Management Research, Inc.\Alchemy\8.0");
            string sCurrentServer = alKey.GetValue("HomeServer").ToString();

            // Upper-casing both sides makes the server match case-insensitive, so srv01 in the
            // registry matches SRV01 in the license.
            if (sCurrentServer.ToUpper() != ServerName.ToUpper())
            {
                return true;
            }

            // A substring search for the decimal id: type 3 with LicensedApp "3,5" gives IndexOf 0
            // and passes, while type 7 gives -1 and is rejected.
            if (LicensedApp.IndexOf(((int)type).ToString()) < 0)
            {
                // license not for this application
                return true;
            }
            // license is valid
            return false;
        }

        /// <summary>
        /// Every call builds a new TripleDES provider. Callers set Key and IV, while mode and
        /// padding keep the provider defaults of CBC and PKCS7.
        /// </summary>
        private static SymmetricAlgorithm SetEnc()
        {
            return new TripleDESCryptoServiceProvider();
        }

        private static HashAlgorithm SetHash()
        {
            return new SHA1CryptoServiceProvider();
        }


        /// <summary>
        /// Returns the Base64 text of the SHA-1 digest of the UTF-8 bytes. The 20-byte digest
        /// always gives a 28-character string ending in one '=', and equal passwords always give
        /// equal strings.
        /// </summary>
        public static string HashPassword(string Password)
        {
            mHASH = SetHash();
            byte[] HashBytes = System.Text.Encoding.UTF8.GetBytes(Password);
            byte[] Hash = mHASH.ComputeHash(HashBytes);
            return Convert.ToBase64String(Hash);
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of Value and returns Base64. Output is padded to whole 8-byte
        /// blocks, so a 5-byte input becomes 8 bytes (12 Base64 characters) and an 8-byte input
        /// becomes 16 bytes.
        /// </summary>
        public static string EncryptString(string Value)
        {
            mCSP = SetEnc();
            // Key and IV must match those in DecryptString; otherwise text produced by one method
            // cannot be read by the other.
            mCSP.Key = Convert.FromBase64String("BASE64_KEY_PLACEHOLDER");
            mCSP.IV = Convert.FromBase64String("BASE64_IV_PLACEHOLDER");

            ICryptoTransform ct = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);
            byte[] InitialData = System.Text.Encoding.UTF8.GetBytes(Value);

            MemoryStream MemStream = new MemoryStream();
            CryptoStream CryptStream = new CryptoStream(MemStream, ct, CryptoStreamMode.Write);

            CryptStream.Write(InitialData, 0, InitialData.Length);
            // FlushFinalBlock writes the padded last block; without it the ciphertext would be cut
            // short.
            CryptStream.FlushFinalBlock();
            CryptStream.Close();

            // MemoryStream.ToArray still returns the bytes after Close has closed the underlying
            // stream.
            return Convert.ToBase64String(MemStream.ToArray());
        }

        /// <summary>
        /// Reverses EncryptString: Base64 text in, UTF-8 plaintext out, using the same key and IV.
        /// </summary>
        public static string DecryptString(string Value)
        {
            try
            {
                // A local variable that hides the static mCSP field, so this method leaves the
                // shared field unchanged.
                SymmetricAlgorithm mCSP = SetEnc();
                mCSP.Key = Convert.FromBase64String("BASE64_KEY_PLACEHOLDER");
                mCSP.IV = Convert.FromBase64String("BASE64_IV_PLACEHOLDER");

                ICryptoTransform ct = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);
                // Text that is not valid Base64 throws FormatException here, which the general
                // catch below turns into a returned string.
                byte[] InitialData = Convert.FromBase64String(Value);

                MemoryStream MemStream = new MemoryStream();
                CryptoStream CryptStream = new CryptoStream(MemStream, ct, CryptoStreamMode.Write);

                CryptStream.Write(InitialData, 0, InitialData.Length);
                // Padding is checked and removed here; a wrong key, a wrong IV or altered
                // ciphertext typically shows up as CryptographicException at this step.
                CryptStream.FlushFinalBlock();
                CryptStream.Close();

                return System.Text.Encoding.UTF8.GetString(MemStream.ToArray());
            }
            catch (System.Security.Cryptography.CryptographicException cc)
            {
                // On failure the exception text itself is returned as the result, so
                // DecriptLicense splits that text on ';' instead of seeing an exception.
                return cc.ToString();
            }
            catch (System.Exception e)
            {
                return e.ToString();
            }
            
        }

    }



}
