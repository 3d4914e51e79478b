/*
 * Writes a licence package to disk and reads it back. Save serializes the whole object, including
 * PackageData, to UTF-8 XML, hashes those bytes with MD5, inverts every byte, and writes a
 * two-byte header (1, 0), the 16-byte hash, then the inverted XML. Load undoes the steps in the
 * same order, inverting the payload back and rehashing it before deserializing, so a missing,
 * malformed or mismatched file yields null. The offsets Load reads (2, then 16) must match what
 * Save writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace OBVATO.Licensing
{
  public class LicensingPackageFile1_0
  {
    public LicensingPackageFile1_0()
    {
      // The expiries are offsets from this stamp; created at noon on a given day,
      // PackageExpiration falls at noon seven days later and PackageDataExpiration at noon thirty
      // days later.
      PackageTimeStamp = DateTime.Now;
      PackageExpiration = PackageTimeStamp.AddDays(7);
      PackageDataTimeStamp = DateTime.Today.AddDays(7);
      PackageDataExpiration = PackageTimeStamp.AddDays(30);
    }
    public string ClientNumber { get; set; }
    public DateTime PackageExpiration { get; set;}
    public DateTime PackageTimeStamp { get; set; }
    public DateTime PackageDataExpiration { get; set; }
    public DateTime PackageDataTimeStamp { get; set; }
    public LicensingData1_0 PackageData { get; set; }

    public void Save(string filename)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        // Serialize data to Xml in memory stream
        XmlSerializer serializer = new XmlSerializer(typeof(LicensingPackageFile1_0));
        serializer.Serialize(ms, this);
        string serializedString = Encoding.UTF8.GetString(ms.ToArray());  // Serialized XML as string
        byte[] serializedData = Encoding.UTF8.GetBytes(serializedString); // Serialized XML as encoded bytes (inmutable)

        // Generate an MD5 of the serialized data
        byte[] serializedDataMd5;
        using (MD5 md5 = MD5.Create())
        {
          serializedDataMd5 = md5.ComputeHash(serializedData);
        }

        // File "version" 1.0
        byte[] version = new byte[] { 0x01, 0x00 };

        // Obfuscate the data
        for (int ixByte = 0; ixByte < serializedData.Length; ixByte++)
        {
          // The hash was taken before this loop, so it covers the plain XML, and Load must invert
          // the bytes back before hashing for the comparison to match.
          serializedData[ixByte] = (byte)~serializedData[ixByte];
        }

        // Write to file
        using (FileStream fs = new FileStream(filename, FileMode.Create))
        {
          fs.Write(version, 0, version.Length);
          fs.Write(serializedDataMd5, 0, serializedDataMd5.Length);
          fs.Write(serializedData, 0, serializedData.Length);
        }
      }
    }
    public static LicensingPackageFile1_0 Load(string filename)
    {
      LicensingPackageFile1_0 file = null;
      if (File.Exists(filename) == false)
        return file;
      try
      {
        using (FileStream fs = new FileStream(filename, FileMode.Open))
        {
          byte[] version = new byte[2];
          byte[] md5 = new byte[16];
          byte[] buffer;
          // A file shorter than the 18 header bytes makes this size negative, which throws; the
          // catch below swallows it, so Load returns null.
          byte[] data = new byte[fs.Length - 2 - 16];

          // Verify header
          fs.Read(version, 0, 2);
          // Any other header is treated as an unknown format, and null is returned without reading
          // further.
          if (version[0] != 0x01 || version[1] != 0x00)
            return file;

          // Read MD5, read data
          fs.Read(md5, 0, 16);
          fs.Read(data, 0, data.Length);
          
          // De-obfuscate data
          for (int ixByte = 0; ixByte < data.Length; ixByte++)
          {
            data[ixByte] = (byte)~data[ixByte];
          }

          // Compute data MD5
          using (MD5 md5Info = MD5.Create())
          {
            buffer = md5Info.ComputeHash(data);
          }

          // Compare MD5s
          if (buffer.SequenceEqual(md5) == true)
          {
            // Deserialize and load package file
            using (MemoryStream ms = new MemoryStream(data))
            {
              // Deserialization only runs when the recomputed hash equals the stored one, so
              // otherwise file stays null.
              XmlSerializer serializer = new XmlSerializer(typeof(LicensingPackageFile1_0));
              file = serializer.Deserialize(ms) as LicensingPackageFile1_0;
            }
          }
        }
      }
      catch
      {
        // Ignore errors, just return null
      }

      return file;
    }
  }
}
