/*
 * Reads a few values at fixed byte offsets of one binary file in a given folder, and checks that
 * folder's contents against a checksum stored in that file. GetInfo loads the offset templates and
 * the file into the static list tabNfo on its first call, then answers from that list;
 * GetIntegrityChecksum always clears and reloads it. CheckIntegrity compares the stored checksum
 * with a byte sum over the folder's images, text files and the binary file itself. The xorIt pair
 * turns stored byte runs into strings with a repeating key, and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Shield
{
    private const string shdFileName = "wpDefTrad.bin";
    private const int FIXED_FILE_SIZE = 234890;
    public enum Nom_info { CODE_DISTRI, CODE_INTEGRITE, GUID, ADMINPWD };
    #region data templates


    /// <summary>
    /// One value to pull from the binary file: its byte offset (adrFixe), its length in bytes
    /// (taille), the type that selects how readBinFile decodes it, and the decoded result in info,
    /// which stays null until a read sets it.
    /// </summary>
    private class TNfo
    {
        public int name;
        public int adrFixe;
        public object info;
        public int taille;
        public Type varType;
    }

    private static List<TNfo> tabNfo = new List<TNfo>();

    #endregion data templates

    #region Methods

    /// <summary>
    /// init templates
    /// </summary>
    private static void defInit()
    {
        tabNfo.Add(new TNfo { adrFixe = 33845, taille = 1, varType = typeof(byte), name = (int)Nom_info.CODE_DISTRI });
        // Its offset lies beyond the first 100000 bytes that calcChecksum_retail sums for this
        // file, so the stored checksum does not feed its own sum.
        tabNfo.Add(new TNfo { adrFixe = 198043, taille = 4, varType = typeof(uint), name = (int)Nom_info.CODE_INTEGRITE });
        tabNfo.Add(new TNfo { adrFixe = 104522, taille = 32, varType = typeof(Byte[]), name = (int)Nom_info.GUID });
        tabNfo.Add(new TNfo { adrFixe = 55223, taille = 9, varType = typeof(Byte[]), name = (int)Nom_info.ADMINPWD });
    }

    /// <summary>
    /// A stored value of 0 counts as a failure. A missing binary file leaves the checksum's info
    /// null, which reads back as 0, so it never passes even when the folder sums to 0.
    /// </summary>
    public static bool CheckIntegrity(string _custfolder)
    {
        var valTotal = calcChecksum_retail(_custfolder);
        var valshield = GetIntegrityChecksum(Path.Combine(_custfolder, shdFileName));
        return (valTotal == valshield) && (valshield != 0);
    }

    public static int getCodeDistri(string filefolder)
    {
        return Convert.ToInt16((byte)GetInfo(filefolder, (int)Nom_info.CODE_DISTRI));
    }

    public static Byte[] setGUID()
    {
        var str = "23340c2ac3ef4857885edba1ec46d7c8";
        return xorIt(guidkey, str);
    }

    public static string getGUID(string filefolder)
    {
        Byte[] guidbyte = (Byte[])GetInfo(filefolder, (int)Nom_info.GUID);
        // The dashes go in from the highest position down, so each insert leaves the lower offsets
        // valid; a 32-character result becomes groups of 8, 4, 4, 4 and 12.
        return xorIt(guidkey, guidbyte).Insert(20, "-").Insert(16, "-").Insert(12, "-").Insert(8, "-");
    }
    private const string clef = "PWD_XOR_KEY_PLACEHOLDER";
    private const string guidkey = "GUID_XOR_KEY_PLACEHOLDER";
    public static string getPWD(string filefolder)
    {
        Byte[] pwdbyte = (Byte[])GetInfo(filefolder, (int)Nom_info.ADMINPWD);
        return xorIt(clef, pwdbyte);
    }

    /// <summary>
    /// Each byte is XORed with the key character at its index modulo the key length, so the key
    /// repeats; with a 3-character key, the byte at index 4 uses key index 1. The key must not be
    /// empty, or the modulo divides by zero.
    /// </summary>
    public static string xorIt(string key, Byte[] input)
    {
        StringBuilder output = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
            output.Append((char)(input[i] ^ key[i % key.Length]));
        return output.ToString();
    }
    public static Byte[] xorIt(string key, string input)
    {
        List<Byte> bytes = new List<byte>();
        for (int i = 0; i < input.Length; i++)
            bytes.Add((Byte)(input[i] ^ key[i % key.Length]));
        return bytes.ToArray();
    }
    public static object GetInfo(string filefolder, int codecherche, bool ReReadBinFile = false)
    {
        var filePath = Path.Combine(filefolder, shdFileName);
        // After the first load, later calls answer from the cache whatever folder they name,
        // unless ReReadBinFile forces a reload.
        if (tabNfo.Count == 0 || ReReadBinFile)
        {
            defInit();
            readBinFile(filePath);
        }
        var TabFinal = tabNfo.Where(s => s.name.Equals(codecherche)).FirstOrDefault();
        object res = null;
        if (TabFinal != null)
            if (!(TabFinal.info == null))
                res = TabFinal.info;
        return res;
    }
    private static uint GetIntegrityChecksum(string filepath)
    {
        tabNfo.Clear();
        defInit();
        readBinFile(filepath);
        var TabFinal = tabNfo.Where(s => s.name.Equals((int)Nom_info.CODE_INTEGRITE)).First();
        uint res = 0;
        if (TabFinal != null)
            if (!(TabFinal.info == null))
                res = (uint)TabFinal.info;
        return res;
    }
    public static uint calcChecksum_retail(string custfolder)
    {

        uint start = 0; //custom folder checksum

        // Only files directly in the folder count; subfolders and files of other types add
        // nothing. The unsigned total wraps around on overflow.
        var filePaths = Directory.GetFiles(custfolder);
        foreach (var file in filePaths)
        {
            if (isFileImage(file))
            {
                start += getFileSum(file);
                continue;
            }

            if (isFileTXT(file))
            {
                start += getFileSum(file, true);
                continue;
            }
            if (Path.GetFileName(file).Equals(shdFileName))
            {
                start += getFileSum(file, false, 0, 100000);
                continue;
            }
        }
        return start;
    }

    private static bool isFileImage(string fName)
    {
        if (string.IsNullOrWhiteSpace(fName)) return false;
        string extension = Path.GetExtension(fName).ToLower();
        if (extension == ".png" || extension == ".jpg" || extension == ".jpeg") return true;
        return false;

    }
    private static bool isFileTXT(string fName)
    {
        if (string.IsNullOrWhiteSpace(fName)) return false;
        string extension = Path.GetExtension(fName).ToLower();
        if (extension == ".txt") return true;
        return false;

    }

    /// <summary>
    /// Without fullcount, the sum covers ByteToCount bytes from offset deb, but files under 1300
    /// bytes are summed whole. With the defaults, a 5000-byte image adds bytes 300 to 1299, while
    /// an 800-byte image adds all 800.
    /// </summary>
    private static uint getFileSum(string fName, bool fullcount = false, int deb = 300, long ByteToCount = 1000)
    {
        uint count = 0;

        using (FileStream fs = File.OpenRead(fName))
        {
            if (fullcount)
            {
                for (var i = 0; i < fs.Length; i++) count = (uint)fs.ReadByte() + count;
                return count;
            }
            if (fs.Length < 1300)
            {
                deb = 0;
                ByteToCount = fs.Length;
            }

            fs.Seek(deb, SeekOrigin.Begin);
            for (long i = 0; i < ByteToCount; i++) count = (uint)fs.ReadByte() + count;
        }
        return count;
    }

    private static int readBinFile(string shdFilePath)
    {
        // When the file is missing nothing is decoded, and freshly made templates keep a null
        // info.
        if (File.Exists(shdFilePath))
        {
            using (Stream source = new FileStream(shdFilePath, FileMode.Open))
            {
                int nb = (int)source.Length;
                byte[] dataext = new byte[nb];
                source.Read(dataext, 0, nb);
                for (int i = 0; i < tabNfo.Count; i++)
                {
                    if (tabNfo[i].varType.Equals(typeof(byte)))
                        tabNfo[i].info = dataext[tabNfo[i].adrFixe];
                    if (tabNfo[i].varType.Equals(typeof(uint)))
                        tabNfo[i].info = BitConverter.ToUInt32(dataext.Skip(tabNfo[i].adrFixe).Take(4).Reverse().ToArray(), 0);
                    if (tabNfo[i].varType.Equals(typeof(string)))
                        tabNfo[i].info = Encoding.Default.GetString(dataext.Skip(tabNfo[i].adrFixe).Take(tabNfo[i].taille).Reverse().ToArray());

                    if (tabNfo[i].varType.Equals(typeof(Byte[])))
                        tabNfo[i].info = dataext.Skip(tabNfo[i].adrFixe).Take(tabNfo[i].taille).ToArray();
                }
            }
        }
        return 1;
    }

    #endregion Methods
}
