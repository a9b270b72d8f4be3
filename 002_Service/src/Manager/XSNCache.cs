/*
 * Keeps a process-wide table of form template manifests keyed by publish URL, and limits how many
 * may be registered according to the current license. register reads the license setting and
 * builds a manifest through ManifestLoader. Under a lock, it stores the manifest while the table
 * is below the licensed count, or when it replaces an existing key, and refreshes the data object
 * cache on success. registerWithMD5 skips re-registration when the stored MD5 matches. The static
 * constructor hooks assembly resolution so that assemblies referenced by cached manifests can be
 * found, and unhooks it when the domain unloads.
 */
using System;
using System.IO;
using System.Collections;
using System.Web;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Manager
{
  /// <summary>
  /// Stores the manifest for all the registered XSNs.
  /// </summary>
  internal class XSNCache
  {
    /// <summary>
    /// Starts at one template and is replaced only when a decoded key passes every check in
    /// license.
    /// </summary>
    internal static LicenseInfo licenseInfo = new LicenseInfo(1);
    /// <summary>
    /// Keys are publish URLs and values are Manifest objects. register and getManifest lock on this
    /// table; the other members read it without locking.
    /// </summary>
    internal static Hashtable xsnTable = new Hashtable();
    internal static ResolveEventHandler resolveEventHandler = null;

    /// <summary>
    /// Runs once before the class is first used; it also copies the schema validation setting from
    /// configuration.
    /// </summary>
    static XSNCache()
    {
      resolveEventHandler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
      AppDomain.CurrentDomain.AssemblyResolve += resolveEventHandler;
      AppDomain.CurrentDomain.DomainUnload += new EventHandler(CurrentDomain_DomainUnload);
      SchemaValidation.IgnoreXhtmlSchemaValidation = ConfigUtil.IgnoreXhtmlSchemaValidation();
    }

    /// <summary>
    /// Returns true only when the runtime is version 2 or later, a SharePoint assembly whose full
    /// name ends in the expected suffix loads, and its SPContext.Current property is non-null.
    /// Reflection keeps that assembly optional. Any exception is logged and yields false.
    /// </summary>
    internal static bool isSPSContext()
    {
      // Need to detect if SPS context in order to generate the correct license.
      try
      {     
        if (Environment.Version.Major >= 2)
        {
          Assembly assem = Assembly.LoadWithPartialName("Microsoft.SharePoint");
          if (assem != null 
            && assem.FullName.EndsWith("71e9bce111e9429c"))
          {
            Type t = assem.GetType("Microsoft.SharePoint.SPContext");
            if (t != null)
            {
              PropertyInfo p = t.GetProperty("Current",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty); 
              if (p != null)
              {
                object current = p.GetValue(null, null);
                if (current != null)
                {
                  return true;              
                }
              }
            }
          }
        }
        else
        {
          return false;
        }
        return false;
      }
      catch (Exception ex)
      {
        FileLog.log("isSPSContext " + ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Updates licenseInfo from a key; every rejected key simply returns and leaves the current
    /// limit in place. The key is trimmed, some prefixes return at once, and SHAREPOINT and
    /// INTEGRATION keys are rewritten depending on isSPSContext. The rest is decrypted and checked
    /// field by field.
    /// </summary>
    internal static void license(string licenseKey)
    {
      if (licenseKey == null)
      {
        return;
      }
      licenseKey = licenseKey.Trim();
      if (licenseKey.StartsWith("ed4+"))
        return;
      if (licenseKey.StartsWith("4oqCV4Kxqg") && licenseKey.EndsWith("WdEGHV8"))
        return;
      // A SHAREPOINT key is used only inside a SharePoint context, and after rewriting it must
      // keep the suffix tested above to go on to decryption.
      if (licenseKey.StartsWith("SHAREPOINT"))
      {
        if (isSPSContext())
        {
          licenseKey = licenseKey.Replace("SHAREPOINT", "4oqCV4Kxqg");
          if (!licenseKey.EndsWith("WdEGHV8"))
          {
            return;
          }
        }
        else
        {
          return;
        }
      }

      // INTEGRATION keys work the other way round: they are ignored inside SharePoint and
      // otherwise rewritten. The longer variants are tested before the bare INTEGRATION prefix so
      // that it does not consume them.
      if (licenseKey.StartsWith("INTEGRATION"))
      {
        if (isSPSContext())
        {
          return;
        }
        else
        {
          if (licenseKey.StartsWith("INTEGRATION50T"))
          {
            licenseKey = licenseKey.Replace("INTEGRATION50T", "4oqCV4Kxqg+1V/X");
          }
          else if (licenseKey.StartsWith("INTEGRATION1ST"))
          {
            licenseKey = licenseKey.Replace("INTEGRATION1ST", "4oqCV4Kxqg+");
          }
          else if (licenseKey.StartsWith("INTEGRATIONMAX"))
          {
            licenseKey = licenseKey.Replace("INTEGRATIONMAX", "4oqCV4Kxqg+");
          }
          else
          {
            licenseKey = licenseKey.Replace("INTEGRATION", "4oqCV4Kxqg+");
          }
        }
      }

      if (licenseKey.Trim().Length <= 0)
      {
        return;
      }
      string decodedKey = decrypt(licenseKey);
      // The decoded text must start with "20", have a month field at offsets 4-5 below 13, and
      // hold 21 at offsets 8-9. Text that is too short or not numeric makes Substring or int.Parse
      // throw, and this method does not catch that.
      if (!decodedKey.Substring(0, 2).Equals("20"))
      {
        return;
      }
      int monthNo = int.Parse(decodedKey.Substring(4, 2));
      if (monthNo >= 13)
        return;

      int id = int.Parse(decodedKey.Substring(8, 2));
      if (id != 21)
        return;

      // Offsets 10-13 give the template count, e.g. "0005" allows five templates, while "0000"
      // means no limit.
      int formCount = int.Parse(decodedKey.Substring(10, 4));
      if (formCount == 0)
        formCount = int.MaxValue;
      licenseInfo = new LicenseInfo(formCount);
    }

    /// <summary>
    /// Returns the stored publish URL unchanged when that URL is cached with the same MD5. A
    /// missing entry, a missing MD5 or a different MD5 leads to full registration through
    /// md5register. A null URL or MD5 returns null.
    /// </summary>
    internal static string registerWithMD5(HttpContext httpContext, ObtaLioContext jetContext, string publishUrl, byte[] content,
      string webContext, string md5)
    {
      if (publishUrl == null || md5 == null)
      {
        return null;
      }
      if (xsnTable.ContainsKey(publishUrl))
      {        
        Manifest oldManifest = xsnTable[publishUrl] as Manifest;
        if (oldManifest.MD5 != null)
        {
          if (oldManifest.MD5.Equals(md5))
          {
            return oldManifest.PublishUrl;
          }
          else
          {
            return md5register(httpContext, jetContext, publishUrl, content, webContext, md5);
          }
        }
        else
        {
          return md5register(httpContext, jetContext, publishUrl, content, webContext, md5);
        }
      }
      else
      {
        return md5register(httpContext, jetContext, publishUrl, content, webContext, md5);
      }
    }

    /// <summary>
    /// Registers, then stamps the MD5 on the manifest now in the table, so a later registerWithMD5
    /// call with the same hash can skip the work.
    /// </summary>
    internal static string md5register(HttpContext httpContext, ObtaLioContext jetContext, string publishUrl, byte[] content,
      string webContext, string md5)
    {
      string id = register(httpContext, jetContext, publishUrl, content, webContext);
      if (id != null)
      {
        Manifest manifest = xsnTable[publishUrl] as Manifest;
        manifest.MD5 = md5;
        return manifest.PublishUrl;
      }
      return null;
    }

    /// <summary>
    /// The license setting is read on every call, so a changed key takes effect at the next
    /// registration. The manifest is loaded outside the lock.
    /// </summary>
    internal static string register(HttpContext httpContext, ObtaLioContext jetContext, string publishUrl, byte[] content, string webContext)
    {
      string userLicenseKey = ConfigUtil.GetSetting("BravoRo.Service.LicenseKey");
      if (userLicenseKey != null)
      {
        license(userLicenseKey);
      }
      XSNConfig xsnConfig = new XSNConfig();
      xsnConfig.Content = content;
      xsnConfig.WebContext = ScriptHtmlUtil.formatWebContext(httpContext, webContext);
      Manifest manifest = ManifestLoader.loadManifest(httpContext, jetContext, xsnConfig);
      // A null publishUrl keeps whatever PublishUrl the loaded manifest already carries, and that
      // value becomes the table key.
      if (publishUrl != null)
      {
        manifest.PublishUrl = publishUrl;
      }

      string id = null;
      lock(xsnTable)
      {
        // At the limit, only an already registered URL can be replaced and a new URL returns null.
        // Example: with a limit of 1 and "a" stored, registering "a" again succeeds, while
        // registering "b" yields null.
        if (xsnTable.Keys.Count >= licenseInfo.XsnCount)
        {
          if (xsnTable.ContainsKey(manifest.PublishUrl))
          {
            xsnTable[manifest.PublishUrl] = manifest;
            id = manifest.PublishUrl;
          }
          else
          {
            id = null;
          }
        }
        else
        {
          if (xsnTable.ContainsKey(manifest.PublishUrl))
          {
            xsnTable[manifest.PublishUrl] = manifest;
          }
          else
          {
            xsnTable.Add(manifest.PublishUrl, manifest);
          }
          id = manifest.PublishUrl;
        }
      }
      // The cache refresh runs outside the lock and only for manifests that were stored.
      if (id != null)
      {
        postRegister(httpContext, manifest);
      }
      return id;
    }

    internal static void postRegister(HttpContext httpContext, Manifest manifest)
    {
      DataObjectCache.refresh(httpContext, manifest);
    }

    internal static string getXSNMD5(string publishUrl)
    {
      if (xsnTable.ContainsKey(publishUrl))
      {
        Manifest manifest = xsnTable[publishUrl] as Manifest;
        return manifest.MD5;
      }
      return null;
    }

    /// <summary>
    /// Deletes the manifest's resource folder recursively, ignoring any failure, then drops the
    /// entry. An unknown URL changes nothing.
    /// </summary>
    internal static void remove(string publishUrl)
    {
      if (xsnTable.ContainsKey(publishUrl))
      {
        Manifest manifest = xsnTable[publishUrl] as Manifest;
        if (manifest.ResourceFolderPath != null)
        {
          try
          {
            Directory.Delete(manifest.ResourceFolderPath, true);
          }
          catch (Exception)
          {
          }
        }
      }
      xsnTable.Remove(publishUrl);
    }

    internal static bool containsXSN(string publishUrl)
    {
      return xsnTable.ContainsKey(publishUrl);
    }

    /// <summary>
    /// The array is sized from Count before the loop copies the keys into it.
    /// </summary>
    internal static string[] list()
    {
      string[] keys = new string[xsnTable.Count];
      int i = 0;
      foreach (string publishUrl in xsnTable.Keys)
      {
        keys[i] = publishUrl;
        i++;
      }
      return keys;
    }

    /// <summary>
    /// Throws with code MC00 when more templates are stored than licensed (e.g. after a key with a
    /// lower count), and with MC01 when the URL is not registered.
    /// </summary>
    internal static Manifest getManifest(string publishUrl)
    {
      lock(xsnTable)
      {
        if (xsnTable.Keys.Count > licenseInfo.XsnCount)
        {
          throw new ObtaLioException("no xsn " + publishUrl, "MC00");
        }
        Manifest manifest = xsnTable[publishUrl] as Manifest;
        if (manifest == null)
        {
          throw new ObtaLioException("no xsn " + publishUrl, "MC01");
        }
        if (xsnTable.Keys.Count > licenseInfo.XsnCount)
          manifest = null;
        return manifest;
      }
    }

    /// <summary>
    /// Resolves a requested assembly by exact full-name match against the referenced assemblies of
    /// each cached manifest that has managed code. It returns null when none matches, so resolution
    /// fails as usual.
    /// </summary>
    internal static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      IEnumerator enumerator = xsnTable.Values.GetEnumerator();
      while (enumerator.MoveNext())
      {
        Manifest manifest = enumerator.Current as Manifest;
        if (manifest.ManagedAssembly != null)
        {
          foreach (Assembly assembly in manifest.ManagedAssembly.RefAssemblyList)
          {
            if (assembly.FullName.Equals(args.Name))
            {
              return assembly;
            }
          }
        }
      }
      return null;
    }

    internal static void CurrentDomain_DomainUnload(object sender, EventArgs e)
    {
      AppDomain.CurrentDomain.AssemblyResolve -= resolveEventHandler;
    }

    /// <summary>
    /// Base64-decodes the text and runs it through Triple DES decryption with a fixed key and IV
    /// and no padding. It returns the result as trimmed text in the system default encoding.
    /// </summary>
    public static string decrypt(string encodedText)
    {
      // Placeholder key bytes.
      byte[] byteKey = new byte[24];
      byteKey[0] = (byte) int.Parse("1");
      byteKey[1] = (byte) int.Parse("2");
      byteKey[2] = (byte) int.Parse("3");
      byteKey[3] = (byte) int.Parse("4");
      byteKey[4] = (byte) int.Parse("5");
      byteKey[5] = (byte) int.Parse("6");
      byteKey[6] = (byte) int.Parse("7");
      byteKey[7] = (byte) int.Parse("8");
      byteKey[8] = (byte) int.Parse("9");
      byteKey[9] = (byte) int.Parse("10");
      byteKey[10] = (byte) int.Parse("11");
      byteKey[11] = (byte) int.Parse("12");
      byteKey[12] = (byte) int.Parse("13");
      byteKey[13] = (byte) int.Parse("14");
      byteKey[14] = (byte) int.Parse("15");
      byteKey[15] = (byte) int.Parse("16");
      byteKey[16] = (byte) int.Parse("17");
      byteKey[17] = (byte) int.Parse("18");
      byteKey[18] = (byte) int.Parse("19");
      byteKey[19] = (byte) int.Parse("20");
      byteKey[20] = (byte) int.Parse("21");
      byteKey[21] = (byte) int.Parse("22");
      byteKey[22] = (byte) int.Parse("23");
      byteKey[23] = (byte) int.Parse("24");

      byte[] byteVector = new byte[8];
      byteVector[0] = (byte) int.Parse("18");
      byteVector[1] = (byte) int.Parse("52");
      byteVector[2] = (byte) int.Parse("86");
      byteVector[3] = (byte) int.Parse("120");
      byteVector[4] = (byte) int.Parse("144");
      byteVector[5] = (byte) int.Parse("171");
      byteVector[6] = (byte) int.Parse("205");
      byteVector[7] = (byte) int.Parse("239");

      TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
      des.Key = byteKey;
      des.IV = byteVector;
      // With no padding, the decoded byte count must be a multiple of the 8-byte block size, or
      // FlushFinalBlock throws.
      des.Padding = PaddingMode.None;

      ICryptoTransform transform = des.CreateDecryptor();

      MemoryStream outputStream = new MemoryStream();
      CryptoStream cryptoStream = new CryptoStream(outputStream, transform, CryptoStreamMode.Write);
      // Invalid Base64 makes FromBase64CharArray throw, and the exception reaches the caller of
      // license.
      byte[] byteCipher = new byte[encodedText.Length];
      byteCipher = Convert.FromBase64CharArray(encodedText.ToCharArray(), 0, encodedText.Length);            
      cryptoStream.Write(byteCipher, 0, byteCipher.Length);
      cryptoStream.FlushFinalBlock();
      // GetBuffer can be longer than the data written, so only outputStream.Length bytes are
      // decoded.
      return Encoding.Default.GetString(outputStream.GetBuffer(), 0, (int) outputStream.Length).Trim();
    }
  }
}
